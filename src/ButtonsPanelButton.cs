/*
 * Builds a slide-out main menu. Awake clones the prefab named by Prefab under this object, binds
 * the main button to SwitchPanel, and wires each sub-button it finds to hide the panel and switch
 * screens. SwitchPanel only sets a direction; Update then moves the panel at 3000 units per second
 * until it reaches its rest position or MoveDelta beyond it. Update also mirrors every child
 * NotifButton flag onto one badge, refreshes the worker count and closes the panel on mouse
 * release.
 */
using UnityEngine;
using UnityEngine.UI;

class ButtonsPanelButton : ExtMonoBeh
{
    public string Prefab = "btn_all";
    public int MoveDelta = 920;
    Text _workers;
    Image _notifAll;

    /// <summary>
    /// 1 slides the panel out, -1 slides it back, and 0 means it is idle.
    /// </summary>
    int _panelMoveDir;
    Transform _panel;
    /// <summary>
    /// Rest position of the panel; Vector3.zero means it has not been captured yet.
    /// </summary>
    Vector3 _panelPos;
    NotifButton[] _notifs;

    void Awake()
    {
        GameObject pref = ResourcesStorage.GetScreenFromRes(Prefab);
        if (pref == null)
        {
            // Without the prefab, _panel stays null, so Update returns at once.
            Visible = false;
            return;
        }
            
        Helper.Clone(pref, transform);
        var btnMain = this.GetChild<ButtonAnims>("btn_all");
        if (btnMain == null)
        {
            // _panel is left null here too, so Update does nothing.
            return;
        }
        _panel = btnMain.transform;
        _panelPos = Vector3.zero;
        _notifAll = Helper.GetChild<Image>(btnMain.gameObject, "ico_notification");
        _notifs = GetComponentsInChildren<NotifButton>();
        
        btnMain.onClick.AddListener(SwitchPanel);

        _workers = this.GetChild<Text>("txt_worker_val");
        var btn = this.GetChild<ButtonAnims>("btn_hero");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("choice_captain logovo");
            });

        btn = this.GetChild<ButtonAnims>("btn_build");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("townhall");
            });

        btn = this.GetChild<ButtonAnims>("btn_worker");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                // The worker screen only opens with fewer than 4 workers, the same cap shown as
                // "/4" in Update.
                if (DataStorage.UserRes.Workers < 4)
                    ScreenManager.Instance.SwitchScreen("worker");
            });

        btn = this.GetChild<ButtonAnims>("btn_options");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("option");
            });

        btn = this.GetChild<ButtonAnims>("btn_achiev_old");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("achiev_old");
            });

        btn = this.GetChild<ButtonAnims>("btn_market");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("market");
            });

        btn = this.GetChild<ButtonAnims>("btn_mail_panel");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("mail");
            });

        btn = this.GetChild<ButtonAnims>("btn_friends");
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                HidePanel();
                ScreenManager.Instance.SwitchScreen("friend_list");
            });
    }

    void Update()
    {
        if (_panel == null)
            return;
        
        if (_panelMoveDir != 0)
        {
            Vector3 pos = _panel.localPosition;
            // At 60 fps, deltaTime is about 0.0167, which moves about 50 units a frame, so a
            // MoveDelta of 920 takes about 0.31 s.
            pos.x += _panelMoveDir * 3000 * Time.deltaTime;
            // Clamping to the end stops a large frame step from carrying the panel past either
            // limit.
            if (_panelMoveDir == 1 && pos.x > _panelPos.x + MoveDelta)
            {
                pos.x = _panelPos.x + MoveDelta;
                _panelMoveDir = 0;
            }
            else if (_panelMoveDir == -1 && pos.x < _panelPos.x)
            {
                pos.x = _panelPos.x;
                _panelMoveDir = 0;
            }
            _panel.localPosition = pos;
        }

        // One pending notification on any child button lights the shared badge.
        bool notif = false;
        for (int i = 0; i < _notifs.Length; i++)
            if (_notifs[i].HaveNotif)
            {
                notif = true;
                break;
            }

        _notifAll.gameObject.SetActive(notif);

        if (DataLoader.IsLoaded && _workers != null)
            _workers.text = DataStorage.UserRes.Workers + "/4";

        // HidePanel ignores a panel that is still moving, so the release that opened it does not
        // close it at once.
        if (Input.GetMouseButtonUp(0) && !Tutorial.Instance.HaveDopTutors)
        {
            HidePanel();
        }
    }

    void SwitchPanel()
    {
        // The rest position is captured on the first click, after the main button's animations are
        // disabled.
        if (_panelPos == Vector3.zero)
        {
            var btnMain = this.GetChild<ButtonAnims>("btn_all");
            btnMain.DisableAnims();
            _panelPos = _panel.localPosition;
        }
            
        // A panel more than 10 units right of its rest position counts as open, so the click sends
        // it back; otherwise it slides out, including mid-motion reversals.
        if (_panel.localPosition.x > _panelPos.x + 10)
            _panelMoveDir = -1;
        else
            _panelMoveDir = 1;
    }

    void HidePanel()
    {
        // Only an open panel that is at rest is closed; one that is moving is left alone.
        if (_panelMoveDir == 0 && _panel.localPosition.x > _panelPos.x + 10)
            SwitchPanel();
    }
}
