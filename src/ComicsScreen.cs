using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One comic of the Comics scene: its frames are the NodeStorage nodes, shown one after the other,
/// each for FrameTime seconds or until a tap. IsFinished turns true when the last frame is done.
/// </summary>
internal class ComicsScreen : GuiScreen
{
    public float FrameTime = 4f;

    private AudioSource _sound;
    private int _frame = -1;
    private float _timer;

    public bool IsFinished { get; private set; }

    public void SetSound(AudioSource sound)
    {
        _sound = sound;
    }

    public override void OnShow()
    {
        base.OnShow();
        IsFinished = false;
        _frame = -1;
        foreach (var frame in NodeStorage)
            frame.SetActive(false);
        NextFrame();
    }

    private void NextFrame()
    {
        if (_frame + 1 >= NodeStorage.Length)
        {
            IsFinished = true;
            return;
        }
        _frame++;
        // Earlier frames stay, so the page fills up frame by frame.
        NodeStorage[_frame].SetActive(true);
        _timer = FrameTime;
    }

    private void Update()
    {
        if (IsFinished || _frame < 0)
            return;
        _timer -= Time.deltaTime;
        if (_timer <= 0)
            NextFrame();
    }

    public override void OnBtnClick(Button btn)
    {
        if (!IsFinished && _frame >= 0)
            NextFrame();
    }
}
