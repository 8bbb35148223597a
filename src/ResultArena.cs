/// <summary>
/// Arena result screen. It shows win or lose art from the show tag and builds one row per fighter
/// of both teams from BattleScreensManager.Arena, then applies the server Answer. For the entry
/// whose user matches the hero's crew id, it shows and grants the rewards and updates the stored
/// user unit; every entry also refreshes its matching row in each team. Controller has to be set
/// before OnShow, and the reward texts are filled only when Answer is set.
/// </summary>
internal class ResultArena : GuiScreen {
    /// <summary>
    /// Each list starts with the template row found in OnStart; further rows are clones of index 0.
    /// </summary>
    private readonly System.Collections.Generic.List<CrewResultItem> _team0 = new System.Collections.Generic.List<CrewResultItem>();
    private readonly System.Collections.Generic.List<CrewResultItem> _team1 = new System.Collections.Generic.List<CrewResultItem>();

    private UnityEngine.UI.Text _rewardExp;
    private UnityEngine.UI.Text _rewardGold;
    private UnityEngine.UI.Text _rewardReal;
    private UnityEngine.UI.Text _kills;

    private CrewResultItem _hero0;
    private CrewResultItem _hero1;

    public UnityEngine.GameObject WinNode;
    public UnityEngine.GameObject LoseNode;

    public BattleController Controller { get; set; }
    public utils.JSONNode Answer { get; set; }

    protected override void OnStart() {
        base.OnStart();

        _rewardExp = GetChild<UnityEngine.UI.Text>("txt_add_expa");
        _rewardGold = GetChild<UnityEngine.UI.Text>("txt_add_rating");
        _rewardReal = GetChild<UnityEngine.UI.Text>("txt_skull");

        _kills = GetChild<UnityEngine.UI.Text>("txt_kill");

        _hero0 = GetChild<CrewResultItem>("hero0");
        _hero1 = GetChild<CrewResultItem>("hero1");

        _team0.Add(_hero0);
        _team1.Add(_hero1);
    }

    public override void OnShow() {
        base.OnShow();
        WinNode.SetActive(_showTag == "win");
        LoseNode.SetActive(_showTag == "lose");

        utils.JSONArray arr = BattleScreensManager.Arena.GetArray("team0");
        // Index 0 reuses the template and each later index clones it, so a team of 3 adds 2
        // clones.
        for (int i = 0; i < arr.Count; ++i) {
            if (i > 0) {
                _team0.Add(Helper.Clone<CrewResultItem>(_team0[0].gameObject));
            }
            _team0[i].Setup(arr[i]);
        }

        arr = BattleScreensManager.Arena.GetArray("team1");
        for (int i = 0; i < arr.Count; ++i) {
            if (i > 0) {
                _team1.Add(Helper.Clone<CrewResultItem>(_team1[0].gameObject));
            }
            _team1[i].Setup(arr[i]);
        }

        // Answer is an array with one entry per user, identified by its User field.
        if (Answer != null) {
            arr = Answer.AsArray;
            for (int i = 0; i < arr.Count; ++i) {
                int userId = arr[i].GetInt("User", 0);

                // Only the local hero's entry fills the reward texts and grants Real and Gold
                // through GainReward.
                if (userId == Controller.Hero.CrewId) {
                    _rewardExp.text = arr[i].GetKey("Exp", string.Empty);
                    _rewardGold.text = arr[i].GetKey("Gold", string.Empty);
                    _rewardReal.text = arr[i].GetKey("Real", string.Empty);

                    DataStorage.GainReward(StaticData.RewardType.Real, arr[i].GetInt("Real", 0), "pvp_arena", "reward", false);
                    DataStorage.GainReward(StaticData.RewardType.Gold, arr[i].GetInt("Gold", 0), "pvp_arena", "reward", false);

                    utils.JSONNode uu = arr[i]["UserUnit"];
                    // Finds the stored user unit by the hero's equip Idx and updates it with the
                    // server's UserUnit data.
                    UserData.UserUnit un = System.Linq.Enumerable.FirstOrDefault(DataStorage.UserUnits, x => x.Idx == Controller.Hero.Equip.Idx);
                    if (un != null) {
                        un.Update(uu);
                    }
                }

                // Rows are matched by UserId, and in each team the first match is set up from a
                // new UserUnit built from the JSON, along with the Exp gained.
                foreach (CrewResultItem item in _team0) {
                    if (item.UserId == userId) {
                        UserData.UserUnit un = UserData.UserUnit.FromJson(arr[i]["UserUnit"]);
                        item.Setup(un, arr[i].GetInt("Exp", 0));
                        break;
                    }
                }

                foreach (CrewResultItem item in _team1) {
                    if (item.UserId == userId) {
                        UserData.UserUnit un = UserData.UserUnit.FromJson(arr[i]["UserUnit"]);
                        item.Setup(un, arr[i].GetInt("Exp", 0));
                        break;
                    }
                }
            }
        }

        // The kill text is the localized label followed by the hero's kill count; it is set even
        // without an Answer.
        _kills.text = Lang.Get("num_kills") + Controller.Hero.Kills;
    }

    public override void OnBtnClick(UnityEngine.UI.Button btn) {
        if (btn.name == "btn_home") {
            IslandScreenManager.StartScreen = "island";
            Helper.LoadScene("Island");
        } else if (btn.name == "btn_repeat") {
            // Repeat returns to the captain choice screen in the Island scene.
            IslandScreenManager.StartScreen = "choice_captain";
            Helper.LoadScene("Island");
        } else {
            base.OnBtnClick(btn);
        }
    }
}
