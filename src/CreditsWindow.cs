/*
 * Auto-scrolling credits. Each time the window is shown, the list jumps to the top and waits 2.5
 * seconds. It then scrolls down by 0.1 of its normalized height per second, so a full pass takes
 * about 10 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

class CreditsWindow : GuiScreen
{
    private ScrollRect _scroller;
    private float _wait;

    protected override void OnStart()
    {
        base.OnStart();
        _scroller = GetChild<ScrollRect>("scroller");
        
    }

    public override void OnShow()
    {
        base.OnShow();
        _scroller.verticalNormalizedPosition = 1;
        _wait = 2.5f;
    }

    void Update()
    {
        if (_wait > 0)
        {
            _wait -= Time.deltaTime;
            return;
        }

        if (_scroller.verticalNormalizedPosition > 0)
            _scroller.verticalNormalizedPosition -= Time.deltaTime*0.1f;
    }

}
