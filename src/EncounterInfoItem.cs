/*
 * A list entry that shows either a repeatable encounter or an adventure stage. Awake clones a
 * prefab under this object and collects its named children. One of the two Setup overloads chooses
 * the mode by filling one model and nulling the other, then reads or creates the player's saved
 * record and sets the star toggles from it. Update recomputes the price and difficulty icon
 * whenever the first ship's power changes; for encounters it also resets an expired record and
 * swaps the league sprite once a fraction is assigned. Both click handlers forward to the callback
 * given to Setup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserData;

internal class EncounterInfoItem : ExtMonoBeh
{
    public string Prefab;
    private CrewItem _crew;
    private Image _fraction;
    private Text _price;
    private Text _encNum;
    /// <summary>
    /// Three star toggles and four difficulty images, filled in Awake. GetDifficulty reports the
    /// index of the enabled difficulty image.
    /// </summary>
    private readonly Toggle[] _stars = new Toggle[3];
    private readonly Image[] _diff = new Image[4];
    private Image _lock;
    private GameObject _unlock;
    private EncounterModel _encounter;
    private UserEncounter _userEnc;
    private StaticData.AdventureModel _adventure;
    private UserAdventure _userAdv;
    /// <summary>
    /// Set when the encounter has no fraction yet, so Update keeps polling the record and loads the
    /// league sprite as soon as one appears.
    /// </summary>
    private bool _waitFraction;
    public int Encounter { get; private set; }

    /// <summary>
    /// Setup stores NaN here. Update recomputes the price and difficulty whenever Helper.IsEqual
    /// reports the first ship's current power as different from this value, then stores that power.
    /// </summary>
    private float _crewPower;
    private UnityAction _onClick;

    private void Awake()
    {
        //load prefab
        var so = ResourcesStorage.GetScreenFromRes(Prefab);
        var go = Helper.Clone(so, transform);
        go.SetActive(true);

        //crew #0
        _fraction = GetChild<Image>("fraction");
        _stars[0] = GetChild<Toggle>("star0");
        _stars[1] = GetChild<Toggle>("star1");
        _stars[2] = GetChild<Toggle>("star2");
        _crew = GetChild<CrewItem>("enemy0");
        _lock = GetChild<Image>("lock");
        // The unlock object is looked up on the clone and may be absent. When present, its button
        // fires the same callback as the info button.
        _unlock = go.GetChild("unlock");
        if (_unlock != null)
            _unlock.GetComponent<Button>().onClick.AddListener(OnAdventureClick);

        //Click button
        var btn = GetChild<Button>("info");
        if (btn != null)
            btn.onClick.AddListener(OnEncounterClick);

        //circle price
        _price = GetChild<Text>("txt_lv");
        _encNum = GetChild<Text>("txt_num");

        //Diff img
        for (var i = 0; i < _diff.Length; i++)
            _diff[i] = GetChild<Image>("difficulty" + i);
    }

    private void OnEncounterClick()
    {
        if (_onClick != null)
        {
            _onClick();
        }
    }

    private void OnAdventureClick()
    {
        if (_onClick != null)
        {
            _onClick();
        }
    }

    public void Setup(EncounterModel encounter, UnityAction onClick)
    {
        _encounter = encounter;
        _adventure = null;
        _crewPower = float.NaN;
        _onClick = onClick;
        if (_encNum != null)
            _encNum.text = string.Empty;
        // Looks up the saved state for this encounter. If there is none, a fresh record (factor 1,
        // no fraction, no regeneration time) is added to DataStorage.UserEncounters, so later
        // calls find and share it.
        _userEnc = DataStorage.UserEncounters.FirstOrDefault(x => x.Encounter == _encounter.ID);
        if (_userEnc == null)
        {
            _userEnc = new UserEncounter
            {
                Encounter = _encounter.ID,
                Factor = 1,
                Fraction = StaticData.Fraction.None,
                Regenerate = 0
            };
            DataStorage.UserEncounters.Add(_userEnc);
        }

        // Regenerate holds a Unix time. Once it is set and has passed, the encounter is reset to
        // factor 1 with no fraction or crew. Update repeats this check so an item left on screen
        // also resets.
        if (_userEnc.Regenerate > 0 && _userEnc.Regenerate < UnixTimeStamp.TimeStamp)
        {
            _userEnc.Factor = 1;
            _userEnc.Regenerate = 0;
            _userEnc.Fraction = StaticData.Fraction.None;
            _userEnc.Crew = null;
        }
        _fraction.sprite = ResourcesStorage.GetSprite("GUI/League/" + _userEnc.Fraction);
        _waitFraction = _userEnc.Fraction == StaticData.Fraction.None;
        // Factor drives the stars: factor 1 shows none, 2 shows one, 3 shows two, and 4 or more
        // shows all three.
        _stars[0].isOn = _userEnc.Factor > 1;
        _stars[1].isOn = _userEnc.Factor > 2;
        _stars[2].isOn = _userEnc.Factor > 3;

        // Encounter exposes the ID of the encounter last shown. The adventure overload doesn't
        // change it.
        Encounter = _encounter.ID;
    }

    public void Setup(StaticData.AdventureModel adventure, UnityAction onClick)
    {
        _adventure = adventure;
        _encounter = null;
        _crewPower = float.NaN;
        _onClick = onClick;
        if (_encNum != null)
            _encNum.text = _adventure.ID.ToString();
        // The lock is hidden first. It is shown again only for an adventure with no saved record
        // whose act is ahead of the player's or whose island differs; a locked entry also hides
        // the unlock button.
        _lock.gameObject.SetActive(false);
        _userAdv = DataStorage.UserAdventures.FirstOrDefault(x => x.Model.ID == _adventure.ID);
        if(_userAdv == null)
        {
            // The record created here stays local to this item and is not added to
            // DataStorage.UserAdventures.
            _userAdv = new UserAdventure
            {
                Model = _adventure,
                Stars = StaticData.AdvStars.None
            };
            _lock.gameObject.SetActive(_adventure.Act > DataStorage.UserProgress.Act || _adventure.Island != DataStorage.UserProgress.Island);
            if (_lock.gameObject.activeSelf && _unlock != null)
                _unlock.SetActive(false);
        }
        // The stored star enum is advanced by one and compared as an int: a shifted value of 2
        // turns on the first toggle, and 4 or more turns on all three. Update uses the same
        // shifted value to pick the enemy power.
        var stars = _userAdv.Stars + 1;
        _stars[0].isOn = (int)stars > 1;
        _stars[1].isOn = (int)stars > 2;
        _stars[2].isOn = (int)stars > 3;
        
        // Selects this adventure's unit crew entries for the shifted star level and sorts them by
        // unit power, highest first, so crew[0] is the strongest. The difference is scaled by 100
        // before rounding, so gaps under 0.005 count as equal. At least one entry must match
        // whenever _crew exists.
        var crew = DataStorage.AdventuresCrew.Values
            .Where(x => x.Adventure == adventure.ID && x.Stars == stars && x.Type == StaticData.CrewType.Unit)
            .ToList();
        crew.Sort((x, y) =>
            Helper.RoundToInt(100 * (DataStorage.Units[y.CrewID].Power - DataStorage.Units[x.CrewID].Power)));
        if (_crew != null)
            _crew.Setup(crew[0]);
    }

    private void Update()
    {
        // Nothing is computed until data has loaded or before any Setup has run.
        if (!DataLoader.IsLoaded)
            return;
        if (_adventure == null && _encounter == null)
            return;

        var curPower = DataStorage.UserShips[0].Power;
        if (!Helper.IsEqual(curPower, _crewPower))
        {
            _crewPower = curPower;

            if (_encounter != null)
            {
                var val = _encounter.Energy;
                _price.text = val.ToString();
                // Difficulty is enemy power divided by the player's ship power, and exactly one of
                // the four images ends up enabled: below 0.8 gives 0, below 1.1 gives 1, below 2.0
                // gives 2, otherwise 3. For example, 900 against 1000 gives 0.9 and picks image 1;
                // a NaN ratio falls through to image 3.
                var d = _encounter.GetPower(_userEnc.Factor) / _crewPower;
                _diff[0].enabled = d < 0.8f;
                _diff[1].enabled = !_diff[0].enabled && d < 1.1f;
                _diff[2].enabled = !_diff[0].enabled && !_diff[1].enabled && d < 2.0f;
                _diff[3].enabled = !_diff[0].enabled && !_diff[1].enabled && !_diff[2].enabled;
            }
            else if (_adventure != null)
            {
                var stars = _userAdv.Stars + 1;
                var val = _adventure.Energy;
                _price.text = val.ToString();
                // Uses the same thresholds as the encounter branch, with the enemy power taken for
                // the shifted star level.
                var d = _adventure.GetPower(stars) / _crewPower;
                _diff[0].enabled = d < 0.8f;
                _diff[1].enabled = !_diff[0].enabled && d < 1.1f;
                _diff[2].enabled = !_diff[0].enabled && !_diff[1].enabled && d < 2.0f;
                _diff[3].enabled = !_diff[0].enabled && !_diff[1].enabled && !_diff[2].enabled;
            }
        }

        if (_encounter != null)
        {
            // Repeats the expiry reset from Setup while the item stays visible. It also sets
            // _waitFraction so the sprite refreshes once a new fraction is assigned.
            if (_userEnc.Regenerate > 0 && _userEnc.Regenerate < UnixTimeStamp.TimeStamp)
            {
                _userEnc.Factor = 1;
                _userEnc.Regenerate = 0;
                _userEnc.Fraction = StaticData.Fraction.None;
                _userEnc.Crew = null;
                _waitFraction = true;
                _fraction.sprite = ResourcesStorage.GetSprite("GUI/League/" + _userEnc.Fraction);
            }
            if (_waitFraction && _userEnc.Fraction != StaticData.Fraction.None)
            {
                _fraction.sprite = ResourcesStorage.GetSprite("GUI/League/" + _userEnc.Fraction);
                _waitFraction = false;
            }
        }
    }

    /// <summary>
    /// Returns the index of the first enabled difficulty image, or 0 if none is enabled, as before
    /// the first Update has computed one.
    /// </summary>
    public int GetDifficulty()
    {
        for (var i = 0; i < _diff.Length; i++)
            if (_diff[i].enabled)
                return i;
        return 0;
    }
}
