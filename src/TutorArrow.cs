/*
 * Tutorial step that shows a speaking character with a message and points an arrow at a named UI
 * element, optionally darkening the screen and copying the highlighted element. The step ends
 * either when the head is dismissed in full-screen dark mode or, during the LastBattle1 action,
 * once the placement screen has placed units. Dismissal starts a 0.2 second delay before the head
 * is hidden, and IsFinished stays false until that delay has run out. Until the target is found,
 * every update searches for it again.
 */
using UnityEngine;
using UnityEngine.UI;

internal class TutorArrow : TutorMoveCamera
{
    /// <summary>
    /// Optional root searched before the tutorial UI when looking up the highlight target; a hit
    /// there switches the head to world positions.
    /// </summary>
    public static ExtMonoBeh Root;

    private readonly string _head;
    private readonly string _msg;
    private readonly HeadPos _headPos;
    private readonly string _arrow;
    private readonly ArrowSide _arrowSide;
    private readonly float _arrowDist;
    private readonly DarkMode _darkMode;
    private readonly float _darkAlpha;
    private readonly int _bubbleHeight;
    private readonly bool _clone;
    private SpokenHead _spokenHead;
    private GameObject _highlightOriginal;
    private GameObject _copyArrow;
    private bool _finished;
    private bool _useDark;
    /// <summary>
    /// Seconds left before the head is hidden after finishing; -1 means no countdown is running.
    /// </summary>
    private float _waiting = -1;

    public TutorArrow(utils.JSONNode node) : base(node)
    {
        _head = node.GetKey("Pers", string.Empty);
        _msg = node.GetKey("Text", string.Empty);
        _headPos = node.GetEnum("HeadPos", HeadPos.LeftBottom);
        _arrow = node.GetKey("Highlight", string.Empty);
        _arrowSide = node.GetEnum("ArrowSide", ArrowSide.None);
        _arrowDist = node.GetFloat("ArrowDist", 0);
        _darkMode = node.GetEnum("DarkMode", DarkMode.FullScreen);
        // DarkAlpha is read only for full-screen dark mode; other modes always use 1.
        _darkAlpha = _darkMode == DarkMode.FullScreen ? node.GetFloat("DarkAlpha", 1f) : 1f;
        _bubbleHeight = node.GetInt("BubbleHeight", 0);
        _clone = node.GetBool("Clone", false);
    }

    /// <summary>
    /// Both conditions are needed, because OnHideHead sets _finished while the hide delay is still
    /// counting down.
    /// </summary>
    public override bool IsFinished()
    {
        return _waiting < 0 && _finished;
    }

    /// <summary>
    /// Resets the finished flag and forgets any earlier target, then configures the head. Camera
    /// dragging is turned off while the full-screen dark overlay is up. Without a spoken_head
    /// screen nothing is shown and OnHideHead is never registered.
    /// </summary>
    public override void DoStart()
    {
        _finished = false;
        _highlightOriginal = null;
        _spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
        if (_spokenHead != null)
        {
            var arr = TryFindHighlight();
            _useDark = _darkMode == DarkMode.FullScreen;
            _spokenHead.SetPers(_head);
            _spokenHead.SetDarkMode(_darkMode);
            _spokenHead.SetDarkAlpha(_darkAlpha);
            _spokenHead.SetMessage(_msg, _headPos, _bubbleHeight);
            _spokenHead.SetArrow(arr, _arrowDist, _arrowSide);
            _spokenHead.SetHandlers(OnHideHead, null);
            if (UnityEngine.Camera.main.GetComponent<CameraIsland>() != null)
                UnityEngine.Camera.main.GetComponent<CameraIsland>().DragEnabled = !_useDark;
        }
    }

    /// <summary>
    /// Handler for the head being hidden. Only full-screen dark mode finishes the step this way,
    /// and _useDark is cleared first so a second call does nothing.
    /// </summary>
    void OnHideHead()
    {
        if (_useDark)
        {
            _useDark = false;
            DoFinish();
            _finished = true;
        }
    }

    /// <summary>
    /// Starts the 0.2 second hide delay, asks the head to hide its character, drops the target and
    /// re-enables camera dragging.
    /// </summary>
    protected void DoFinish()
    {
        _waiting = 0.2f;
        _spokenHead.DoHidePers();
        _highlightOriginal = null;
        if (UnityEngine.Camera.main.GetComponent<CameraIsland>() != null)
            UnityEngine.Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // During LastBattle1, the finished flag follows the placement screen every frame without
        // calling DoFinish, so no hide delay is started from here.
        if (Tutorial.Instance.GetCuAction() == "LastBattle1")
        {
            var battleManager = ScreenManager.Instance as BattleScreensManager;
            if (battleManager != null)
            {
                var screen = battleManager.GetScreen("placement") as CrewPlacementScreen;
                if (screen != null)
                    _finished = screen.HavePlacedUnits();
            }
        }

        // Counts the hide delay down; at 60 frames per second, 0.2 seconds takes 12 frames. On
        // expiry the head is hidden and dropped, so later updates leave it alone.
        if (_waiting >= 0)
        {
            _waiting -= Time.deltaTime;
            if (_waiting <= 0)
            {
                _waiting = -1;
                if (_spokenHead != null && _spokenHead.Visible)
                {
                    _spokenHead.Visible = false;
                    _spokenHead = null;
                }
            }
        }

        // Once finished, the target is no longer searched for or re-aimed.
        if (_finished) return;
        var tr = TryFindHighlight();
        if (tr != null && _spokenHead != null)
            _spokenHead.SetArrow(tr, _arrowDist, _arrowSide);
    }

    /// <summary>
    /// Looks up the highlight target by name only while none has been found. It returns the
    /// transform only on the call that finds it and null afterwards, so DoUpdate re-aims the arrow
    /// once, on the frame the target appears. Names starting with mission_island are looked up
    /// among adventure views; others are searched in order: Root, the current screen, the whole
    /// tutorial UI, then every Image in the scene matched by exact name.
    /// </summary>
    Transform TryFindHighlight()
    {
        Transform arr = null;

        if (_highlightOriginal == null && !string.IsNullOrEmpty(_arrow))
        {
            if (_arrow.StartsWith("mission_island"))
            {
                var man = Tutorial.Instance.UI as AdventureScreenManager;
                if (man != null)
                {
                    var adv = Helper.GetChild<AdventureView>(man.ActRoot, _arrow);
                    if (adv != null)
                    {
                        _highlightOriginal = adv.gameObject;
                        arr = _highlightOriginal.transform;
                    }
                }
            }
            else
            {
                Image foundImg = null;
                if (Root != null)
                {
                    foundImg = Root.GetChild<Image>(_arrow);
                    if (foundImg && _spokenHead != null)
                        _spokenHead.UseWorldPos = true;
                }
                if (Tutorial.Instance.UI != null)
                {
                    if (foundImg == null && Tutorial.Instance.UI.GetCurScreen() != null)
                        foundImg = Tutorial.Instance.UI.GetCurScreen().GetChild<Image>(_arrow);
                    if (foundImg == null)
                        foundImg = Helper.GetChild<Image>(Tutorial.Instance.UI.gameObject, _arrow);
                }
                if (foundImg == null)
                {
                    var images = UnityEngine.Object.FindObjectsOfType(typeof(Image));
                    foreach (var obj in images)
                    {
                        var img = obj as Image;
                        if (img != null && img.name == _arrow)
                        {
                            foundImg = img;
                            break;
                        }
                    }
                }
                if (foundImg != null)
                {
                    _highlightOriginal = foundImg.gameObject;
                    arr = _highlightOriginal.transform;
                }
            }
        }

        // With Clone set, the target is copied as a child of the head; the copy is kept in
        // _copyArrow and made only once.
        if (_clone && _copyArrow == null && _highlightOriginal != null && _spokenHead != null)
            _copyArrow = Helper.Clone(_highlightOriginal, _spokenHead.transform);

        return arr;
    }
}
