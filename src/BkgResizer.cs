/*
 * Sizes this RectTransform to match a referenced text RectTransform plus a margin, with a minimum
 * size on each axis. It recomputes every frame, in the editor as well as at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
internal class BkgResizer : ExtMonoBeh
{
    #region legacy
    [SerializeField]
    private RectTransform _text;
    [SerializeField]
    private Vector2 _margin;
    [SerializeField]
    private Vector2 _minSize;
    private RectTransform _self;
    #endregion

    private void Awake()
    {
        _self = GetComponent<RectTransform>();
    }

    private void Update()
    {
        // _self is not serialized, so when it is missing it is fetched again before use.
        if (_self == null)
        {
            Awake();
        }

        if (_text != null)
        {
            // For example, a text of 200x40 with a margin of 20x10 and a minimum of 100x60 gives
            // 220x60.
            Vector2 sz = _text.sizeDelta + _margin;
            sz.x = Mathf.Max(_minSize.x, sz.x);
            sz.y = Mathf.Max(_minSize.y, sz.y);
            _self.sizeDelta = sz;
        }
    }
}
