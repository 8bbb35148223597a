/*
 * A hint that hides itself three seconds after Show, or earlier on a mouse press, whichever comes
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

internal class PopupHint : MonoBehaviour
{
    private Text _text;
    private float _waitTime;

    private void Awake()
    {
        _text = GetComponentInChildren<Text>();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The timer counts only while the object is active, because Update runs only then.
        _waitTime = 3;
    }

    private void Update()
    {
        // Without a call to Show, _waitTime starts at 0, so an active hint hides on its first
        // frame.
        _waitTime -= Time.deltaTime;
        if(_waitTime < 0)
        {
            Hide();
        }
        else if (Input.GetMouseButtonDown(0))
        {
            Hide();
        }
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetText(string text)
    {
        _text.text = text;
    }
}
