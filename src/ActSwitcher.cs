/*
 * Shows a panel of act buttons that slides up or down when its toggle button is clicked. Once data
 * is loaded, it enables act buttons up to the user's reached act and lights three star toggles per
 * act from that act's star total. It deactivates itself while the user's act is below 2. Awake
 * caches the lower stop, the click handler sets a direction and swaps the on/off images, and
 * Update moves the panel each frame until it hits a stop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//#если нужно выбирать раздел на стартовом окне
class ActSwitcher : ExtMonoBeh
{
    Image _up;
    Image _down;
    RectTransform _self;
    float _downY;
    /// <summary>
    /// Speed in units per second along y; the sign picks the direction.
    /// </summary>
    int _dir; // 0 - stop 800 - up -800 - down
    bool _inited;
    List<Toggle> _stars = new List<Toggle>();

    void Awake()
    {
        _self = transform as RectTransform;
        // The starting position is the lower stop and y = 0 is the upper stop.
        _downY = _self.anchoredPosition.y;
        var btnActs = GetChild<Button>("btn_acts");
        btnActs.onClick.AddListener(OnSwitcherClick);
        _up = GetChild<Image>("on");
        _down = GetChild<Image>("off");
        _down.enabled = false;
    }

    void OnSwitcherClick()
    {
        // _down being visible means the panel was last sent up, so this click sends it back down.
        if (_down.enabled) {
            _dir = -800;
            _down.enabled = false;
            _up.enabled = true;
        }
        else {
            _dir = 800;
            _down.enabled = true;
            _up.enabled = false;
        }
    }

    void Init()
    {
        int i = 0;
        while (true) {
            // Scans act0, act1 and so on until a name is missing, so the buttons must be numbered
            // without gaps.
            var btn = GetChild<Button>("act" + i);
            if (btn == null)
                break;
            // Buttons are zero-based here: with Act = 2, only act0 and act1 are clickable.
            btn.interactable = i < DataStorage.UserProgress.Act;
            for (int j = 0; j < 3; j++) {
                var star = btn.gameObject.GetChild<Toggle>("star" + j);
                if (star != null)
                    _stars.Add(star);
            }
            i++;
        }
        if (_stars.Count > 0) {
            // Stars are grouped three per button in scan order, and group act maps to act number
            // act+1. For example, a total of 65 lights the first two stars.
            for(int act = 0; act < _stars.Count / 3; act++) {
                var v = DataStorage.GetStarsForAct(act + 1);
                _stars[act * 3].isOn = v >= 30;
                _stars[act * 3 + 1].isOn = v >= 60;
                _stars[act * 3 + 2].isOn = v >= 90;
            }
        }
        _inited = true;
    }

    void Update()
    {
        if (!DataLoader.IsLoaded) 
            return;

        if (!_inited)
            Init();

        if (DataStorage.UserProgress.Act < 2)
            gameObject.SetActive(false);//нужно выбирать акт - только со 2, поэтому и кнопка нужна только тогда

        if (_dir != 0) {
            var pos = _self.anchoredPosition;
            // At 800 units per second and 60 fps, the panel moves about 13 units per frame.
            pos.y += _dir * Time.deltaTime;
            if (pos.y < _downY) {
                pos.y = _downY;
                _dir = 0;
            }
            else if (pos.y > 0) {
                pos.y = 0;
                _dir = 0;
            }
            _self.anchoredPosition = pos;
        }
    }
}
