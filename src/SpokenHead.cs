/*
 * Drives an on-screen speaking character: a head with a matching shadow, a speech bubble, a
 * dimming overlay and up to two pointer arrows. OnStart fills the head and shadow lists and caches
 * the bubble's starting size and position. SetPers picks which head and shadow are active by
 * GameObject name, and SetMessage places the head in a bottom corner, mirrors the layout and sizes
 * the bubble. SetArrow and SetArrow2 store a target transform and offset. FixedUpdate then moves
 * the arrows onto those targets every physics step and re-runs SetMessage while the head position
 * is Auto. DoHidePers plays the hide animation and restores the bubble to the size cached in
 * OnStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class SpokenHead : GuiScreen
{
    private Text _msg;
    private Button _dark;
    private Animator _pers;
    /// <summary>
    /// Heads and shadows are added in the same order in OnStart, but SetPers matches each list by
    /// GameObject name, not by index.
    /// </summary>
    private readonly List<GameObject> _heads = new List<GameObject>();
    private readonly List<Animator> _shadows = new List<Animator>(); 
    /// <summary>
    /// The position last passed to SetMessage; it may be Auto, which is resolved to a corner each
    /// time it is used.
    /// </summary>
    private HeadPos _headPos;
    private Image _bubble;
    private Transform _arrowObj;
    private Vector3 _arrowOffset;
    private RectTransform _arrowRect;
    /// <summary>
    /// Starting bubble height and local y, captured once in OnStart so a custom bubble height can
    /// be undone by DoHidePers.
    /// </summary>
    private float _bubbleHeight;
    private float _bubbleY;
    /// <summary>
    /// True while the main arrow should point at _arrowObj; FixedUpdate only moves the arrow and
    /// re-lays an Auto head when this is set.
    /// </summary>
    private bool _arrowVis;

    public BattleController Controller { get; set; }
    public Material OutlinePirateBody;
    public Material OutlinePirateSword;
    public Material OutlineRiflemanBody;
    public Material OutlineRiflemanSword;
    public GameObject Soldier;
    public GameObject SoldierShadow;
    public GameObject BarKing;
    public GameObject BarKingShadow;
    public GameObject Rifleman;
    public GameObject RiflemanShadow;
    public GameObject Voodoo;
    public GameObject VoodooShadow;
    public GameObject BritishCap;
    public GameObject BritishCapShadow;
    public GameObject Pirate;
    public GameObject PirateShadow;
    public GameObject Boec;
    public GameObject BoecShadow;
    public GameObject Lychnica;
    public GameObject LychnicaShadow;
    public GameObject Arrow;
    public GameObject Arrow2;
    public GameObject Kompas;
    public RectTransform Head;
    public RectTransform Container;

    protected override void OnStart()
    {
        base.OnStart();

        _heads.Add(Soldier);
        _heads.Add(BarKing);
        _heads.Add(Rifleman);
        _heads.Add(Voodoo);
        _heads.Add(BritishCap);
        _heads.Add(Pirate);
        _heads.Add(Boec);
        _heads.Add(Lychnica);
        _msg = this.GetChild<Text>("txt_msg");
        _dark = this.GetChild<Button>("dark");
        _pers = this.GetChild<Animator>("head");

        _bubble = this.GetChild<Image>("bubble");
        _bubbleHeight = _bubble.GetComponent<RectTransform>().sizeDelta.y;
        _bubbleY = _bubble.transform.localPosition.y;

        _shadows.Add(SoldierShadow.GetComponent<Animator>());
        _shadows.Add(BarKingShadow.GetComponent<Animator>());
        _shadows.Add(RiflemanShadow.GetComponent<Animator>());
        _shadows.Add(VoodooShadow.GetComponent<Animator>());
        _shadows.Add(BritishCapShadow.GetComponent<Animator>());
        _shadows.Add(PirateShadow.GetComponent<Animator>());
        _shadows.Add(BoecShadow.GetComponent<Animator>());
        _shadows.Add(LychnicaShadow.GetComponent<Animator>());

        _arrowTransform = Arrow.transform;

        // Each outline material is reassigned the shader found under its own shader name, so the
        // material uses the shader instance that Shader.Find returns at run time.
        OutlinePirateBody.shader = Shader.Find(OutlinePirateBody.shader.name);
        OutlinePirateSword.shader = Shader.Find(OutlinePirateSword.shader.name);
        OutlineRiflemanBody.shader = Shader.Find(OutlineRiflemanBody.shader.name);
        OutlineRiflemanSword.shader = Shader.Find(OutlineRiflemanSword.shader.name);
    }

    public override void OnBtnClick(Button btn)
    {
        base.OnBtnClick(btn);

        if (_handler0 != null)
            _handler0();
    }

    /// <summary>
    /// Activates the head and shadow whose GameObject name equals pers. The special value
    /// "user_cap" is first resolved to the prefab name of the player's captain.
    /// </summary>
    public void SetPers(string pers)
    {
        Visible = true;

        // The captain comes from the first user ship. If it has none, every unit of type Hero is
        // assigned to that ship in turn, and the last one found becomes the speaker. With no hero
        // at all, "bar_king" is used.
        if (pers == "user_cap")
        {
            var hero = DataStorage.UserShips[0].GetCaptain();
            if (hero == null)
            {
                for (var i = 0; i < DataStorage.UserUnits.Count; i++)
                {
                    if (DataStorage.UserUnits[i].Model.UnitType == StaticData.UnitType.Hero)
                    {
                        hero = DataStorage.UserUnits[i];
                        new CmdShipCrew(DataStorage.UserUnits[i], DataStorage.UserShips[0]).DoIt();
                    }
                }
            }

            if (hero != null)
                pers = hero.Model.Prefub;
            else
                pers = "bar_king";
        }

        // Exactly the head whose name equals pers is shown; an unknown name leaves every head
        // hidden.
        foreach (var head in _heads)
            head.SetActive(head.name == pers);

        foreach (var shadow in _shadows)
        {
            shadow.gameObject.SetActive(shadow.name == pers);
        }
    }

    /// <summary>
    /// Shows localized text beside the head, anchored in a bottom corner. When bubbleHeight is
    /// greater than zero, the bubble is resized and shifted by the difference from its original
    /// height.
    /// </summary>
    public void SetMessage(string txt, HeadPos pos, int bubbleHeight = 0)
    {
        _headPos = pos;

        // Auto puts the head bottom-right unless a visible arrow sits at viewport x above 0.5, which
        // moves it bottom-left; the stored _headPos stays Auto so FixedUpdate can re-evaluate
        // every step.
        if (_headPos == HeadPos.Auto)
        {
            pos = HeadPos.RightBottom;
            if (_arrowVis && _arrowObj != null)
                if (Camera.main.WorldToViewportPoint(_arrowTransform.position).x > 0.5f)
                    pos = HeadPos.LeftBottom;
        }

        _msg.text = Lang.Get(txt);
        // Empty text hides the head and every shadow, and further down also hides the bubble's
        // parent, so SetMessage with an empty string clears the speaker.
        _pers.gameObject.SetActive(!string.IsNullOrEmpty(txt));

        if (string.IsNullOrEmpty(txt))
            foreach (var shadow in _shadows)
                shadow.gameObject.SetActive(false);

        switch (pos)
        {
            // Bottom-left: anchors the head at the screen's lower-left corner and keeps the
            // container and text unmirrored; the head animator gets dir 0.
            case HeadPos.LeftBottom:
                
                Head.anchorMin = Vector2.zero;
                Head.anchorMax = Vector2.zero;

                Container.transform.localScale = new Vector3(1, 1, 1);
                _msg.transform.localScale = new Vector3(1, 1, 1);

                Head.anchoredPosition = Vector2.zero;

                if (_pers.gameObject.activeSelf)
                    _pers.SetInteger("dir", 0);

                foreach (var shadow in _shadows)
                {
                    shadow.transform.localScale = new Vector3(2.9f, 2.9f, 1f);
                    if (shadow.gameObject.activeSelf)
                        shadow.SetInteger("dir", 0);
                }
                break;
            // Bottom-right: anchors at the lower-right corner and flips the container, text and
            // shadows on x with a scale of -1. The head animator gets dir 1, while shadows still
            // get dir 0 and rely on the mirrored scale.
            case HeadPos.RightBottom:

                Head.anchorMin = Vector2.right;
                Head.anchorMax = Vector2.right;

                Container.transform.localScale = new Vector3(-1, 1, 1);
                _msg.transform.localScale = new Vector3(-1, 1, 1);

                Head.anchoredPosition = Vector2.zero;

                if (_pers.gameObject.activeSelf)
                    _pers.SetInteger("dir", 1);

                foreach (var shadow in _shadows)
                {
                    shadow.transform.localScale = new Vector3(-2.9f, 2.9f, 1f);
                    if (shadow.gameObject.activeSelf)
                        shadow.SetInteger("dir", 0);
                }
                break;

        }

        _msg.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(txt));
        if (!string.IsNullOrEmpty(txt))
        {
            if (bubbleHeight > 0)
            {
                var rect = _bubble.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, bubbleHeight);

                var bPos = _bubble.transform.localPosition;
                // The bubble moves down by the amount it shrank. Example: original height 200 at y
                // 50, requested height 120, gives y = 50 - (200 - 120) = -30.
                bPos.y = _bubbleY - (_bubbleHeight - bubbleHeight);
                _bubble.transform.localPosition = bPos;
            }

            // While the position is Auto, FixedUpdate calls SetMessage every step. Running the
            // pop-in tween there would reset the bubble scale to zero each time, so it only plays
            // for a fixed corner: wait 0.4 s, then scale up over 0.1 s.
            if (_headPos != HeadPos.Auto)
            {
                _bubble.transform.localScale = Vector3.zero;
                new Tweens(_bubble.transform)
                        .Wait(0.4f)
                        .ScaleTo(Vector3.one, 0.1f);
            }
        }
    }

    /// <summary>
    /// Replaces the text without touching the head or its layout; the bubble is hidden when the
    /// localized text is empty.
    /// </summary>
    public void ChangeText(string txt)
    {
        _msg.text = Lang.Get(txt);
        _bubble.gameObject.SetActive(!string.IsNullOrEmpty(_msg.text));
    }

    /// <summary>
    /// The dark overlay is shown for FullScreen and Transparent and hidden for any other mode.
    /// </summary>
    public void SetDarkMode(DarkMode mode)
    {
        _dark.gameObject.SetActive(mode == DarkMode.FullScreen || mode == DarkMode.Transparent);
    }

    /// <summary>
    /// Changes only the overlay's alpha and keeps its RGB.
    /// </summary>
    public void SetDarkAlpha(float val)
    {
        var img = _dark.GetComponent<Image>();
        var col = img.color;
        col.a = val;
        img.color = col;
    }

    /// <summary>
    /// Points the main arrow at obj from the given side. A null obj or ArrowSide.None hides it, and
    /// the second arrow is always hidden.
    /// </summary>
    public void SetArrow(Transform obj, float offset, ArrowSide side)
    {
        // Moves this screen last among its siblings so it draws above the other UI under the same
        // parent.
        transform.SetAsLastSibling();
        Arrow2.SetActive(false);

        _arrowVis = obj != null && side != ArrowSide.None;
        Arrow.SetActive(_arrowVis);
        _arrowObj = obj;
        // Non-null only when the target is a UI element; FixedUpdate uses this to choose between
        // placing the arrow directly and using OverHUD.GetPosSlowly.
        _arrowRect = _arrowObj as RectTransform;
        if (_arrowVis)
        {
            var anim = Arrow.GetComponentInChildren<Animator>();

            if (side == ArrowSide.Top)
            {
                if (anim != null)
                    anim.SetFloat("dir", 0);

                _arrowOffset = Vector3.up * offset;
            }
            else if (side == ArrowSide.Right)
            {
                if (anim != null)
                    anim.SetFloat("dir", 1);

                _arrowOffset = Vector3.right * offset;
            }
            else if (side == ArrowSide.LeftTop)
            {
                if (anim != null)
                    anim.SetFloat("dir", 2);

                // Diagonal sides scale both axes by offset, so LeftTop with offset 2 gives (-2, 2,
                // 0), and the arrow's length from the target is about 2.83.
                _arrowOffset = new Vector3(-1f, 1f, 0f) * offset;
            }
            else if (side == ArrowSide.Bottom)
            {
                if (anim != null)
                    anim.SetFloat("dir", 3);

                _arrowOffset = -Vector3.up * offset;
            }
            else if (side == ArrowSide.RightTop)
            {
                if (anim != null)
                    anim.SetFloat("dir", 4);

                _arrowOffset = new Vector3(1f, 1f, 0f) * offset;
            }
        }

        // Called at once so the arrow appears at its target in the same frame, not one physics
        // step later.
        FixedUpdate();
    }

    /// <summary>
    /// The second arrow supports only Top and Right. Its offset is added after the target is
    /// projected, whereas the main arrow passes its offset into the projection.
    /// </summary>
    public void SetArrow2(Transform obj, float offset, ArrowSide side)
    {
        _arrow2Obj = obj;

        Arrow2.SetActive(obj != null && side != ArrowSide.None);

        if (Arrow2.activeSelf)
        {
            if (side == ArrowSide.Top)
            {
                Arrow2.GetComponentInChildren<Animator>().SetFloat("dir", 0);
                _arrow2Offset = Vector3.up * offset;
            }
            else if (side == ArrowSide.Right)
            {
                Arrow2.GetComponentInChildren<Animator>().SetFloat("dir", 1);
                _arrow2Offset = Vector3.right * offset;
            }
        }

        FixedUpdate();
    }

    public void SetArrowVisible(bool vis)
    {
        _arrowVis = vis;
        Arrow.SetActive(_arrowVis);
    }

    public void SetArrow2Visible(bool vis = false)
    {
        Arrow2.SetActive(vis);
    }

    private Transform _arrowTransform;
    private Transform _arrow2Obj;
    private Vector3 _arrow2Offset;
    public bool UseWorldPos { get; set; }

    /// <summary>
    /// Runs every physics step to keep the arrows attached to targets that may move.
    /// </summary>
    void FixedUpdate()
    {
        if (_arrowVis && _arrowObj != null)
        {
            var shift = Vector3.zero;
            if (_arrowRect != null)
            {
                // Targets anchored at x 0 get a horizontal shift of half their width divided by
                // 2560. For example, a width of 400 gives 400 * 0.5 / 2560 = 0.078.
                if (Helper.IsEqual(_arrowRect.anchorMin.x, 0f))
                    shift.x = _arrowRect.sizeDelta.x * 0.5f / 2560f;
            }
            if(_arrowRect != null &&!UseWorldPos)
            {
                _arrowTransform.position = _arrowObj.position + _arrowOffset + shift;
            }
            else
                _arrowTransform.position = OverHUD.GetPosSlowly(_arrowObj, _arrowOffset);
            
            // Local z is forced to 0 so the arrow stays in the canvas plane whichever placement
            // path set its position.
            var bPos = _arrowTransform.localPosition;
            bPos.z = 0;
            _arrowTransform.localPosition = bPos;

            // Re-evaluates an Auto head each step, so the head switches corners as the arrow
            // crosses the middle of the view.
            if (_headPos == HeadPos.Auto)
                SetMessage(_msg.text, _headPos, 0);
        }

        if (Arrow2.activeSelf && _arrow2Obj != null)
        {
            Arrow2.transform.position = OverHUD.GetPosSlowly(_arrow2Obj, Vector3.zero) + _arrow2Offset;

            var bPos = Arrow2.transform.localPosition;
            bPos.z = 0;
            Arrow2.transform.localPosition = bPos;
        }
    }

    /// <summary>
    /// Sends the head the hide animation for its current corner: dir 3 for bottom-left, 2 for
    /// bottom-right. Shadows get dir 2. The bubble goes back to its original height and y.
    /// </summary>
    public void DoHidePers()
    {
        if (_pers != null && _pers.gameObject.activeSelf)
        {
            var pos = _headPos;
            // Auto is resolved with the same rule as in SetMessage, so the hide animation matches
            // the side the head was last shown on.
            if (_headPos == HeadPos.Auto)
            {
                pos = HeadPos.RightBottom;
                if (_arrowVis && _arrowObj != null)
                    if (Camera.main.WorldToViewportPoint(_arrowTransform.position).x > 0.5f)
                        pos = HeadPos.LeftBottom;
            }

            switch (pos)
            {
                case HeadPos.LeftBottom:                    
                    _pers.SetInteger("dir", 3);
                    break;
                case HeadPos.RightBottom:
                    _pers.SetInteger("dir", 2);
                    break;
            }


            foreach (var shadow in _shadows)
                if (shadow.gameObject.activeSelf)
                    shadow.SetInteger("dir", 2);

            var rect = _bubble.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, _bubbleHeight);

            var bPos = _bubble.transform.localPosition;
            bPos.y = _bubbleY;
            _bubble.transform.localPosition = bPos;
        }
    }

    public bool PersVisible
    {
        // False when the head animator was never found, as well as when its GameObject is
        // inactive.
        get { return _pers != null && _pers.gameObject.activeSelf; }
        set { if (_pers != null) _pers.gameObject.SetActive(value); }
    }

    public void ShowKompas(bool val)
    {
        Kompas.SetActive(val);
    }
}
