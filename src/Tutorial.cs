/*
 * Runs a scripted tutorial: stage lists are read from JSON, each stage wraps a TutorAction built
 * by reflection, and DoUpdate starts, updates and advances stages one at a time. The main
 * tutorial's phase and step are saved in user prefs so Load can resume them, while finished extra
 * tutorials and phases are kept as bit flags in the integer prefs "doptutor" and "tutorphase". The
 * static Check methods inspect player data and either queue an extra tutorial through AddDopTutor
 * or RunDopTutor, or mark it completed. RunTaskHint swaps in a hint stage list and saves the
 * current list and position, which FinishTaskHint puts back. Stage state is static, so all
 * instances share it, and Instance is whichever instance was constructed last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using utils;
using StaticData;
using UnityEngine.SceneManagement;

/// <summary>
/// Обучение
/// </summary>
class Tutorial
{
    /// <summary>
    /// _nextStage is queued to start on the next DoUpdate and _curStage is the one running; both
    /// null means IsFinished is true.
    /// </summary>
    static TutorStage _nextStage = null;
    static TutorStage _curStage = null;
    static List<TutorStage> _stages = new List<TutorStage>();
    /// <summary>
    /// Snapshot of the stage list and position taken by RunTaskHint and restored by FinishTaskHint.
    /// </summary>
    static List<TutorStage> _stagesStored = null;
    static TutorStage _curStored = null;
    static TutorStage _nextStored = null;
    /// <summary>
    /// A non-empty value marks a hint run (IsHintNow); FinishTaskHint resets it to empty.
    /// </summary>
    string _hint;
    /// <summary>
    /// Extra tutorial currently loaded, or None; AddDopTutor uses it to skip reloading the same
    /// one.
    /// </summary>
    DopTutors _dopTutor = DopTutors.None;
    public static Tutorial Instance { get; private set; }
    public ScreenManager UI;
    public Tutorial()
    {
        Instance = this;
    }
    // Tutorial is active if it loaded
    public bool IsLoaded { get { return _stages.Count > 0; } }
    /// <summary>
    /// True unless the saved phase is exactly "None"; a missing pref defaults to Start, so a new
    /// player counts as in the main tutorial.
    /// </summary>
    public bool IsMainTutorial { get { return DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString()) != TutorPhase.None.ToString(); } }

    // активировать доп.обучение
    public void RunDopTutor(DopTutors tutor)
    {
        // A completed tutor has its bit toggled off (XOR on a set bit clears it) so AddDopTutor
        // will not reject it. Example: prefs 10 (0b1010), tutor 3 gives 1<<3 = 8 and 10 ^ 8 = 2.
        if (IsDopTutorComplete(tutor))
        {
            int stats_1 = DataStorage.GetUserPrefs("doptutor", 0);
            stats_1 ^= 1 << (int)tutor;
            DataStorage.SetUserPrefs("doptutor", stats_1);
        }
        AddDopTutor(tutor);
    }
    public static void DebugDopTutor(DopTutors tutor)
    {
        // The debug entry point only runs an extra tutorial outside the main tutorial.
        if (!Instance.IsMainTutorial)
            Instance.RunDopTutor(tutor);
    }
    // Read saved stage
    public void Load()
    {
        // With a stage list already loaded, Load does nothing, so calling it again does not
        // restart the current run.
        if (_stages.Count > 0)
        {
            // обучение еще не закончилось
            return;
        }
        // восстановить фазу обучения
        string phaseSt = DataStorage.GetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString());
        TutorPhase phase;
        try
        {
            // Enum.Parse throws ArgumentException for an unknown name; the fallback None then
            // loads the phase resource named after None.
            phase = (TutorPhase)System.Enum.Parse(typeof(TutorPhase), phaseSt);
        }
        catch (System.ArgumentException)
        {
            phase = TutorPhase.None;
        }
        // The saved step name is passed as the starting stage, so the run resumes where it was
        // saved.
        StartPhase(phase, DataStorage.GetUserPrefs("CurTutorStep", string.Empty));
    }

    void LoadJson(string jsonRes, string startStage)
    {
        _stages.Clear();
        // Resources.Load gives null for a missing asset; Unity's bool check then skips Init and
        // the list stays empty from the Clear above.
        TextAsset res = Resources.Load<TextAsset>(jsonRes);
        if (res)
            Init(res.text, startStage);
    }

    void Init(string json, string startStage)
    {
        _stages.Clear();

        // The JSON holds a "Stages" array and may give a "StartStage" name.
        JSONNode node = JSON.Parse(json);

        JSONNode stages = node["Stages"];
        for (int i = 0; i < stages.Count; i++)
        {
            TutorStage stage = new TutorStage(stages[i]);
            // A stage whose action could not be built keeps an empty Name and is dropped, so list
            // indexes cover only usable stages.
            if (!string.IsNullOrEmpty(stage.Name))
                _stages.Add(stage);
        }

        // An explicit start stage beats the JSON default. If no stage has that name, _nextStage is
        // null and, with _curStage cleared, the run reports finished at once.
        if (string.IsNullOrEmpty(startStage))
            startStage = node.GetKey("StartStage", string.Empty);
        // Get start stage
        _nextStage = _stages.FirstOrDefault(x => x.Name == startStage);

        _curStage = null;
    }

    public TutorStage GetNextStage()
    {
        // IndexOf returns -1 for null or an unlisted stage, giving index 0, the first stage.
        // Example: current at index 2 of 3 stages gives index 3, so null is returned.
        int index = _stages.IndexOf(_curStage) + 1;
        return _stages.Count > index ? _stages[index] : null;
    }

    public void DoUpdate()
    {
        // The screen manager is fetched again on every update.
        UI = ScreenManager.Instance;
        if (_nextStage != null)
        {
            _curStage = _nextStage;
            _nextStage = null;
            // In the main tutorial, stages named "Recruit…" are skipped once the player has more
            // than 3 units: the following stage is queued and nothing runs this frame.
            if (IsMainTutorial && _curStage.Name.StartsWith("Recruit") && DataStorage.UserUnits.Count > 3)
            {
                _nextStage = GetNextStage();
                _curStage = null;
            }
            else
            {
                // DoStart can clear _curStage (for example through Jump), hence the null check
                // before reading Pause.
                _curStage.Action.DoStart();
                if (_curStage != null && _curStage.Action.Pause)
                {
                    // A stage with Pause freezes the spoken head controller until the stage
                    // finishes.
                    SpokenHead head = UI.GetScreen("spoken_head") as SpokenHead;
                    if (head != null && head.Controller != null)
                        head.Controller.Pause = true;
                }
            }
        }

        if (_curStage != null)
        {
            // DoUpdate can also clear _curStage, so it is checked again before testing IsFinished.
            _curStage.Action.DoUpdate();
            // A stage equal to the one saved by RunTaskHint is not advanced here.
            if (_curStage != null && _curStage != _curStored && _curStage.Action.IsFinished())
            {
                SpokenHead head = UI != null ? UI.GetScreen("spoken_head") as SpokenHead : null;
                if (_curStage.Action.Pause && head != null && head.Controller != null)
                    head.Controller.Pause = false;
                // Advances only when nothing has queued a next stage already; a queued one
                // replaces the current stage on the next call.
                if (_nextStage == null)
                {
                    _nextStage = GetNextStage();
                    _curStage = null;
                    if (_nextStage == null)
                    {
                        Helper.Log("Tutor finished");
                        // At the end of the list the extra tutorial marker is reset and the list
                        // cleared, making IsLoaded false so Load or AddDopTutor can load again;
                        // nothing is marked completed here.
                        if (HaveDopTutors)
                            _dopTutor = DopTutors.None;
                        _stages.Clear();
                    }
                }
            }
        }
    }

    // Точка перехода на этап обучения в любой момент после загрузки самого обучения
    public void Jump(string next)
    {
        // Clears the running stage without its finish handling; an unknown name leaves both stages
        // null and the run finished.
        _curStage = null;
        _nextStage = _stages.FirstOrDefault(x => x.Name == next);
    }
    // Tutor finished
    public bool IsFinished { get { return _nextStage == null && _curStage == null; } }
    /// <summary>
    /// Name of the running stage, else the queued one, else empty.
    /// </summary>
    public string GetCuAction()
    {
        if (_curStage != null)
            return _curStage.Name;
        return _nextStage != null ? _nextStage.Name : string.Empty;
    }
    public string GetNextAction()
    {
        // Empty when no stage is running or the running stage is the last.
        return _curStage != null && GetNextStage() != null ? GetNextStage().Name : string.Empty;
    }

    // доп.обучение пройдено
    public static bool IsDopTutorComplete(DopTutors tutor)
    {
        // Tutor n is bit n of "doptutor". Example: prefs 5 (0b101), tutor 2 gives 4 & 5 = 4, so
        // complete.
        int tuts = DataStorage.GetUserPrefs("doptutor", 0);
        if ((tuts & (1 << (int)tutor)) != 0)
            return true;
        return false;
    }
    // сбросить доп.обучение
    public static void SetDopTutorUnComplete(DopTutors tutor)
    {
        if (IsDopTutorComplete(tutor))
        {
            int tuts = DataStorage.GetUserPrefs("doptutor", 0);
            tuts ^= 1 << (int)tutor;
            // Saved through a CmdSetPrefs command, unlike RunDopTutor's direct write.
            new CmdSetPrefs("doptutor", tuts).DoIt();
        }
    }
    // дополнительное обучение завершено
    public static void SetDopTutorCompleted(DopTutors tutor)
    {
        if (IsDopTutorComplete(tutor))
            return;
        int tuts = DataStorage.GetUserPrefs("doptutor", 0);
        tuts |= 1 << (int)tutor;
        new CmdSetPrefs("doptutor", tuts).DoIt();
        // Also clears the loaded extra tutorial marker, which needs Instance to exist.
        Instance.FinishDopTutor();
    }
    // Проверить, чтоб не повтоялись обучения
    public static bool IsPhaseComplete(TutorPhase phase)
    {
        // Phases use their own bitmask, kept apart from extra tutorials.
        int tuts = DataStorage.GetUserPrefs("tutorphase", 0);
        if ((tuts & (1 << (int)phase)) != 0)
            return true;
        return false;
    }
    // фаза обучения завершена
    public static void SetPhaseCompleted(TutorPhase phase)
    {
        if (IsPhaseComplete(phase))
            return;
        int tuts = DataStorage.GetUserPrefs("tutorphase", 0);
        tuts |= 1 << (int)phase;
        new CmdSetPrefs("tutorphase", tuts).DoIt();

        // Completing a phase also resets the saved phase to None and the step to empty, which
        // makes IsMainTutorial false.
        new CmdSetPrefs("CurTutorPhase", TutorPhase.None.ToString()).DoIt();
        new CmdSetPrefs("CurTutorStep", string.Empty).DoIt();
    }

    /// Добавить доп.обучение
    /// просле каждой битвы вызывать AddDopTutor() для проверки возможности доп.обучения
    public void AddDopTutor(DopTutors tutor)
    {
        // Ignores the tutor already loaded or already completed; other callers' HaveDopTutors
        // checks are not repeated here, so this replaces whatever list is loaded.
        if (_dopTutor == tutor || IsDopTutorComplete(tutor))
            return;
        _dopTutor = tutor;
        LoadJson("Tutorial/Dop/" + tutor, string.Empty);
    }
    /// Запуск этапа обучения
    public void StartPhase(TutorPhase phase, string startStage)
    {
        // Prefs are written only when they differ. The requested phase, such as Hero, is saved
        // before remapping, so Load remaps it each time.
        if (DataStorage.GetUserPrefs("CurTutorPhase", string.Empty) != phase.ToString())
            new CmdSetPrefs("CurTutorPhase", phase.ToString()).DoIt();
        if (DataStorage.GetUserPrefs("CurTutorStep", string.Empty) != startStage)
            new CmdSetPrefs("CurTutorStep", startStage).DoIt();
        // Для Героев важно, что обучение было именно для геоя
        if (phase == TutorPhase.Hero)
        {
            // The Hero phase picks a script by the first ship's captain prefab; any other prefab
            // gets Lychnica.
            UserData.UserUnit unit = DataStorage.UserShips[0].GetCaptain();
            if (unit.Model.Prefub == "bar_king")
                phase = TutorPhase.Barking;
            else if (unit.Model.Prefub == "boec")
                phase = TutorPhase.Boec;
            else
                phase = TutorPhase.Lychnica;
        }
        LoadJson("Tutorial/Phases/" + phase, startStage);
    }

    // просто пошагвый tooltip
    public void RunTaskHint(string hint)
    {
        if (!string.IsNullOrEmpty(hint))
        {
            _hint = hint;
            // With a running stage, it and its successor are saved; with only a queued stage,
            // saved current is null and saved next is the queued one; with neither, the stored
            // stages keep earlier values.
            _stagesStored = _stages.ToList();
            if (_curStage != null)
            {
                _curStored = _curStage;
                _nextStored = GetNextStage();
            }
            else if (_nextStage != null)
            {
                _curStored = _curStage;
                _nextStored = _nextStage;
            }
            // The hint is JSON text passed straight to Init, not a resource name.
            Init(hint, string.Empty);
        }
    }

    public bool IsHintNow { get { return !string.IsNullOrEmpty(_hint); } }
    public void FinishTaskHint()
    {
        // Expects a prior RunTaskHint. When both saved stages are set, the next DoUpdate sees
        // _nextStage and starts the successor instead of resuming the saved stage.
        _stages = _stagesStored.ToList();
        _nextStage = _nextStored;
        _curStage = _curStored;
        _curStored = null;
        _nextStored = null;
        _hint = string.Empty;
    }
    private void FinishDopTutor()
    {
        _dopTutor = DopTutors.None;
    }
    /// <summary>
    /// Also true during the main tutorial, so the Check methods queue nothing while it runs.
    /// </summary>
    public bool HaveDopTutors { get { return _dopTutor != DopTutors.None || IsMainTutorial; } }
    public DopTutors DopTutor { get { return _dopTutor; } }
    /// <summary>
    /// Once one check queues a tutor, HaveDopTutors becomes true and the later checks return early.
    /// </summary>
    public static void CheckDopTutors()
    {
        CheckDopTutorEquip();
        CheckDopTutorHeroup();
        CheckDopTutorAchiev();
    }
    public static void CheckDopTutorCraft()
    {
        // Needs at least one battle in this session.
        if (BattleScreensManager.SessionBattleCount < 1)
            return;
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Craft))
            return;
        // Having any craft already counts as learned.
        if (DataStorage.Crafts.Count > 0)
        {
            SetDopTutorCompleted(DopTutors.Craft);
            return;
        }
        // нужно хотябы 3 экипа всего-всего
        for (int i = 0; i < DataStorage.Inventory.Count; i++)
        {
            UserData.UserEquip eq = DataStorage.Inventory[i];
            if (eq.Equip != null && eq.Count >= 3)
            {
                // Free copies are the count minus units wearing the item. Example: 5 copies, 2
                // worn gives 3, enough; Craft if the smithy is built, else CraftBuild.
                int unequip = DataStorage.UserUnits.Count(x => x.HaveEquip(eq.Equip.ID));
                if (eq.Count - unequip >= 3)
                {
                    if (UserData.UserBuilding.Smithy.Level > 0)
                        Instance.AddDopTutor(DopTutors.Craft);
                    else
                        Instance.AddDopTutor(DopTutors.CraftBuild);
                    break;
                }
            }
        }
    }

    private static void CheckDopTutorEquip()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Equip))
            return;
        foreach (UserData.UserUnit unit in DataStorage.UserUnits)
        {
            // Any unit with Cloth above zero means equipping was already learned.
            if (unit.Cloth > 0)
            {
                SetDopTutorCompleted(DopTutors.Equip);
                return;
            }
        }
        foreach (UserData.UserEquip eq in DataStorage.Inventory)
        {
            EquipModel m = eq.Equip;
            // Triggered by armor usable from unit level 1.
            if (m != null && m.Type == EquipType.Armor && m.MinUnitLevel == 1)
            {
                Instance.AddDopTutor(DopTutors.Equip);
                break;
            }
        }
    }

    public static void CheckDopTutorSupport()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Support))
            return;
        // Needs at least one adventure loss.
        if (DataStorage.UserStats.AdvLose == 0)
            return;
        // проверить проигйрыш на 6:4 адене
        AdventureModel m = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == 1 && x.Island == 4);
        // After first star on act 1 island 4: with no armory, queued only in the scene named
        // "island" (case-insensitive); with one, marked completed.
        if (m != null && UserData.UserAdventure.Have(m.ID, AdvStars.First))
        {
            if (UserData.UserBuilding.Armory.Level == 0)
            {
                if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "island")
                    Instance.AddDopTutor(DopTutors.Support);
            }
            else
                SetDopTutorCompleted(DopTutors.Support);
        }
    }

    // проверяет условия доп.обучения и добавляет его
    public static bool CheckDopTutorGiftsGod()
    {
        // сначала проверить готовность доп.обучения
        if (Instance == null || Instance.HaveDopTutors)
            return false;
        // Returns a result and queues nothing. When completed, true only while the shark timer is
        // non-negative and earlier than the current timestamp; otherwise needs first star on act 1
        // island 4 and then an active timer or pending rewards.
        if (IsDopTutorComplete(DopTutors.GiftsGod))
        {
            // повторить доп.обучение при появлении акции
            return DataStorage.UserShark.Timer >= 0 && DataStorage.UserShark.Timer < UnixTimeStamp.TimeStamp;
        }
        // проверить проигйрыш на 6:4 адене
        AdventureModel m = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == 1 && x.Island == 4);
        if (m == null || !UserData.UserAdventure.Have(m.ID, AdvStars.First))
            return false;
        // проверить появление акции
        if ((DataStorage.UserShark.Timer >= 0 && DataStorage.UserShark.Timer < UnixTimeStamp.TimeStamp) || DataStorage.UserShark.Rewards.Count > 0)
            return true;

        return false;
    }
    // проверяет условия доп.обучения и добавляет его
    public static void CheckDopTutorExpPotions()
    {
        if (BattleScreensManager.SessionBattleCount < 1)
            return;
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.ExpPotions))
            return;
        if (DataStorage.UserStats.AdvLose == 0)
            return;
        // проверить проигйрыш на 3:4 лугговских лагерях
        AdventureModel m = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == 1 && x.Island == 6);
        if (m == null || !UserData.UserAdventure.Have(m.ID, AdvStars.First))
            return;
        // Exp potion list is cached on first use; the second entry is the potion checked, so the
        // list needs at least two.
        if (_pots == null)
            _pots = Potions.Get(PotionType.Exp, false);
        UserData.UserEquip pot = UserData.UserEquip.FindPotion(_pots[1].ID);
        if (pot != null && pot.Count > 0)
        {
            Instance.AddDopTutor(DopTutors.ExpPotions);
        }
    }
    static List<PotionModel> _pots = null;
    // проверяет условия доп.обучения и добавляет его
    private static void CheckDopTutorHeroup()
    {
        if (BattleScreensManager.SessionBattleCount < 1)
            return;
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Heroup))
            return;
        // проверить единственый корабль и единственого капитана
        UserData.UserUnit captain = DataStorage.UserShips[0].GetCaptain();
        // Level above 1 with unspent talents below (level - 1) * 5 counts as done. Example: level
        // 3 has threshold 10; 8 unspent completes, 10 queues the tutor; level 1 does nothing.
        if (captain == null)
            return;
        // проверить кол-во использованных очков прокачки 
        if (captain.Model.Level > 1 && (captain.Talents - captain.BoughtTalents) < (captain.Model.Level - 1) * 5)
        {
            SetDopTutorCompleted(DopTutors.Heroup);
            return;
        }
        if (captain.Model.Level < 2)
            return;

        Instance.AddDopTutor(DopTutors.Heroup);
    }
    // проверяет условия доп.обучения и добавляет его
    public static void CheckDopTutorInventory()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Inventory))
            return;
        Instance.AddDopTutor(DopTutors.Inventory);
    }
    // проверяет условия доп.обучения и добавляет его
    public static void CheckDopTutorFirstWin()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.FirstWin))
            return;
        // Needs progress past act 1 island 1.
        if (DataStorage.UserProgress.Act > 1 || DataStorage.UserProgress.Island > 1)
            Instance.AddDopTutor(DopTutors.FirstWin);
    }
    // проверяет условия доп.обучения и добавляет его
    public static void CheckDopTutorDefeat()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Defeat))
            return;
        Instance.AddDopTutor(DopTutors.Defeat);
    }
    // проверяет условия доп.обучения и добавляет его
    public static void CheckDopTutorUpTier()
    {
        // Any unit above level 10 completes it; otherwise a unit at a level divisible by 10 with
        // Exp at least ExpLevel queues it, e.g. level 10 with full experience.
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.UnitUpTier))
            return;
        // проверить уже 10+ уровне
        UserData.UserUnit unitUpTier = DataStorage.UserUnits.FirstOrDefault(x => x.Model.Level > 10);
        if (unitUpTier != null)
        {
            SetDopTutorCompleted(DopTutors.UnitUpTier);
            return;
        }
        for (int i = 0; i < DataStorage.UserUnits.Count; i++)
        {
            UserData.UserUnit unit = DataStorage.UserUnits[i];
            if (unit.Model.Level % 10 == 0 && unit.Exp >= unit.Model.ExpLevel)
            {
                Instance.AddDopTutor(DopTutors.UnitUpTier);
                break;
            }
        }
    }
    // проверяет условия доп.обучения и добавляет его
    public static void CheckDopTutorAchiev()
    {
        if (BattleScreensManager.SessionBattleCount < 1)
            return;
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Achievs))
            return;
        // A claimed achievement completes it; one reaching its target but not yet claimed queues
        // it.
        UserData.UserAchiev achiev = DataStorage.UserAchievs.FirstOrDefault(x => x.Done);
        if (achiev != null)
        {
            SetDopTutorCompleted(DopTutors.Achievs);
            return;
        }
        achiev = DataStorage.UserAchievs.FirstOrDefault(x => !x.Done && x.Value >= x.Model.Value);
        if (achiev != null)
            Instance.AddDopTutor(DopTutors.Achievs);
    }
    public static void CheckDopTutorPet()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.Pet))
            return;
        // Any inventory item carrying a pet triggers it.
        UserData.UserEquip pet = DataStorage.Inventory.FirstOrDefault(x => x.Pet != null);
        if (pet == null)
            return;
        Instance.AddDopTutor(DopTutors.Pet);
    }
    public static void CheckDopTutorBuildInn()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.BuildInn))
            return;
        // A built inn completes it; otherwise first star on act 1 island 7 starts it through
        // RunDopTutor.
        UserData.UserBuilding build = UserData.UserBuilding.Building(BuildingType.Inn);
        if (build.Model.Level > 0)
        {
            SetDopTutorCompleted(DopTutors.BuildInn);
            return;
        }
        // проверить проигйрыш на 7:4 пещере
        AdventureModel m = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == 1 && x.Island == 7);
        if (m == null || !UserData.UserAdventure.Have(m.ID, AdvStars.First))
            return;
        Instance.RunDopTutor(DopTutors.BuildInn);
    }
    public static void CheckDopTutorBuyUnit()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.BuyUnit))
            return;
        // Inn level 0 does nothing, above 1 completes it, exactly 1 starts it.
        UserData.UserBuilding build = UserData.UserBuilding.Building(BuildingType.Inn);
        if (build.Model.Level == 0)
            return;
        else if (build.Model.Level > 1)
        {
            SetDopTutorCompleted(DopTutors.BuyUnit);
            return;
        }
        Instance.RunDopTutor(DopTutors.BuyUnit);
    }
    public static void CheckDopTutorCrewUnit()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.CrewUnit))
            return;
        // More than 3 units on the first ship completes it; otherwise any non-hero unit with Ship
        // 0 starts it.
        if (DataStorage.UserShips[0].UnitCount() > 3)
        {
            SetDopTutorCompleted(DopTutors.CrewUnit);
            return;
        }
        // check base units
        for (int i = 0; i < DataStorage.UserUnits.Count; i++)
        {
            UserData.UserUnit u = DataStorage.UserUnits[i];
            if (u.Ship == 0 && u.Model.UnitType != UnitType.Hero)
            {
                Instance.RunDopTutor(DopTutors.CrewUnit);
                break;
            }
        }
    }
    public static void CheckDopTutorSwitchCap()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.SwitchCap))
            return;
        // check hero crew
        for (int i = 0; i < DataStorage.UserUnits.Count; i++)
        {
            UserData.UserUnit u = DataStorage.UserUnits[i];
            // Starts when a hero has Ship 0.
            if (u.Ship == 0 && u.Model.UnitType == UnitType.Hero)
            {
                Instance.RunDopTutor(DopTutors.SwitchCap);
                break;
            }
        }
    }

    public static void CheckDopTutorEncountersFin()
    {
        if (Instance.HaveDopTutors || IsDopTutorComplete(DopTutors.EncountersFin))
            return;
        // Past act 1 completes it; otherwise it needs Encounters completed first.
        if (DataStorage.UserProgress.Act > 1)
        {
            SetDopTutorCompleted(DopTutors.EncountersFin);
            return;
        }
        if (!IsDopTutorComplete(DopTutors.Encounters))
            return;

        Instance.RunDopTutor(DopTutors.EncountersFin);
    }
}
/// <summary>
/// Обучение
/// </summary>
class TutorStage
{
    public string Name;
    public TutorAction Action;
    public TutorStage(JSONNode node)
    {
        // The action type is "Tutor" plus the JSON "Action" value, e.g. "Wait" gives TutorWait,
        // built through a constructor taking a JSONNode. Name and Pause are set only when that
        // yields a TutorAction; otherwise Name stays null and Init drops the stage.
        Assembly asm = Assembly.Load("Assembly-CSharp");
        System.Type type = asm.GetType("Tutor" + node.GetKey("Action", string.Empty));
        if (type != null)
        {
            ConstructorInfo ci = type.GetConstructor(new[] { typeof(JSONNode) });
            if (ci != null)
            {
                object ob = ci.Invoke(new object[] { node });
                Action = ob as TutorAction;
                if (Action != null)
                {
                    Name = node.GetKey("Name", string.Empty);
                    Action.Pause = node.GetBool("Pause", false);
                }
            }
        }
    }
}
/// <summary>
/// Base action: empty start and update and IsFinished always true, so a stage of this exact type
/// ends on its first update.
/// </summary>
class TutorAction
{
    public bool Pause = false;
    public virtual void DoUpdate()
    {
    }
    public virtual void DoStart()
    {
    }
    public virtual bool IsFinished()
    {
        return true;
    }
}
