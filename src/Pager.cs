/*
 * Draws page-indicator dots for a ScrollRect or a ScrollerWithCloser and enlarges the dot of the
 * current page. Each frame, Update gets the page count from the content size divided by the
 * viewport size, rebuilds the dots when that count changes, and picks the current page from the
 * normalized scroll position. Dots are clones of a hidden "spot" child and are reused, with extra
 * ones hidden rather than destroyed. OnChangeCurrent fires when the highlighted index changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class Pager : MonoBehaviour
{
    private GameObject _sample;
    private readonly List<Image> _spots = new List<Image>();
    /// <summary>
    /// Viewport size along the scroll axis, measured on the first Update and then kept; -1 means
    /// not yet measured. When both scrollers are set, they share this value.
    /// </summary>
    private float _pageSize = -1;
    /// <summary>
    /// -1 until the first Highlight, so the first call always counts as a change.
    /// </summary>
    private int _highlight = -1;
    public ScrollRect Scroller;
    public ScrollerWithCloser Closer;

    public Action OnChangeCurrent;

    private void Awake()
    {
        if (_sample != null)
        {
            return;
        }
        _sample = Helper.GetChild<Image>(gameObject, "spot").gameObject;
        _sample.SetActive(false);
    }

    private void Setup(int count)
    {
        // The template is active while clones are made and is hidden again afterward.
        _sample.SetActive(true);
        // The loop runs to the larger of the old and new counts, so new dots are created and
        // surplus ones are hidden. For example, with 5 dots, a count of 3 hides dots 3 and 4, and
        // a count of 7 adds two clones.
        int max = Math.Max(_spots.Count, count);
        for (int i = 0; i < max; i++)
        {
            if(i >= _spots.Count)
            {
                Image img = Helper.Clone<Image>(_sample, null);
                _spots.Add(img);
            }
            _spots[i].gameObject.SetActive(i < count);
        }
        _sample.SetActive(false);

        // A single page shows no dots, and a count of 0 hides all of them.
        if(count == 1)
        {
            _spots[0].gameObject.SetActive(false);
        }
    }

    public void Highlight(int idx)
    {
        // The change test compares the requested index, before clamping, with the stored index.
        bool chg = _highlight != idx;
        // Clamps idx into the range of dots; with no dots it ends at 0. The selected dot is drawn
        // at full size and the others at 0.6.
        if(idx > _spots.Count - 1)
        {
            idx = _spots.Count - 1;
        }
        if(idx < 0)
        {
            idx = 0;
        }
        _highlight = idx;
        for(int i = 0; i < _spots.Count; i++)
        {
            _spots[i].transform.localScale = Vector3.one * ((i == idx) ? 1.0f : 0.6f);
        }
        if(chg && OnChangeCurrent != null)
        {
            OnChangeCurrent();
        }
    }

    public int Current
    {
        get
        {
            return _highlight;
        }
    }

    private void Update()
    {
        if (Scroller != null)
        {
            if (Scroller.horizontal)
            {
                if (_pageSize < 0)
                {
                    Rect r = Scroller.GetComponent<RectTransform>().rect;
                    _pageSize = r.width;
                }

                // Rounds the page count up only when the remainder is over 0.1 page. For example,
                // content 2500 with page 1000 gives 3.4, so 3 pages; content 2050 gives 2.95, so 2
                // pages.
                int cnt = (int)(0.9f + Scroller.content.sizeDelta.x / _pageSize);

                if (cnt != _spots.Count)
                {
                    Setup(cnt);
                }

                // n is one page's share of the normalized range. For example, content 3000 with
                // page 1000 gives n 0.333; a position of 0.5 gives 1.5, so page 1, and a position
                // of 1 gives 3, which Highlight clamps to 2.
                float n = _pageSize / Scroller.content.sizeDelta.x;

                Highlight((int)(Scroller.normalizedPosition.x / n));
            }
            else
            {
                if (_pageSize < 0)
                {
                    Rect r = Scroller.GetComponent<RectTransform>().rect;
                    _pageSize = r.height;
                }

                int cnt = (int)(0.9f + Scroller.content.sizeDelta.y / _pageSize);

                if (cnt != _spots.Count)
                {
                    Setup(cnt);
                }

                float n = _pageSize / Scroller.content.sizeDelta.y;

                // A ScrollRect's vertical position is 1 at the top, so index 0 here corresponds to
                // the bottom.
                Highlight((int)(Scroller.normalizedPosition.y / n));
            }
        }

        // The same steps run for Closer; if both scrollers are set, both run every frame and
        // Closer's highlight is applied last.
        if (Closer != null)
        {
            if (Closer.horizontal)
            {
                if (_pageSize < 0)
                {
                    Rect r = Closer.GetComponent<RectTransform>().rect;
                    _pageSize = r.width;
                }

                int cnt = (int)(0.9f + Closer.content.sizeDelta.x / _pageSize);

                if (cnt != _spots.Count)
                {
                    Setup(cnt);
                }

                float n = _pageSize / Closer.content.sizeDelta.x;

                Highlight((int)(Closer.normalizedPosition.x / n));
            }
            else
            {
                if (_pageSize < 0)
                {
                    Rect r = Closer.GetComponent<RectTransform>().rect;
                    _pageSize = r.height;
                }

                int cnt = (int)(0.9f + Closer.content.sizeDelta.y / _pageSize);

                if (cnt != _spots.Count)
                {
                    Setup(cnt);
                }

                float n = _pageSize / Closer.content.sizeDelta.y;

                Highlight((int)(Closer.normalizedPosition.y / n));
            }
        }
    }
}
