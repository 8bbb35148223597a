/*
 * Fills the static DataStorage tables from one server JSON tree, one section at a time, as a Unity
 * coroutine. Each keyed section becomes a dictionary through GetDict and each unkeyed section
 * becomes a list through GetList, with the section's FromJson doing the per-entry parsing. A short
 * wait follows most sections, so the tables fill across several frames, and code reading
 * DataStorage has to wait until the coroutine has run to its end.
 */
using UnityEngine;
using System.Collections;
using StaticData;
using System.Collections.Generic;

using utils;


internal static class Params
{
    #region Public methods
    /// <summary>
    /// Only runs when iterated, for example through StartCoroutine. It yields 33 times at 0.05
    /// seconds each, so loading takes at least about 1.65 seconds of scaled game time, and it
    /// stalls while Time.timeScale is zero.
    /// </summary>
    public static IEnumerator LoadFromServerData(JSONNode data)
    {
        // GetDict keys each entry by the named field, here "ID", and converts the entry with the
        // given FromJson delegate.
        DataStorage.Buildings = data.GetDict<BuildingModel>("buildings","ID", StaticData.BuildingModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        // The experience table alone is keyed by its "Level" field rather than "ID".
        DataStorage.Experience = data.GetDict<Exp>("experience","Level",StaticData.Exp.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Weapons = data.GetDict<WeaponModel>("weapons","ID",StaticData.WeaponModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Equip = data.GetDict<EquipModel>("equips","ID",EquipModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Units = data.GetDict<UnitModel>("units","ID",StaticData.UnitModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Supports = data.GetDict<SupportModel>("supports","ID",SupportModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Ships  = data.GetDict<ShipModel>("ships","ID",StaticData.ShipModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Targetings = data.GetDict<TargetingModel>("targeting","ID",StaticData.TargetingModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Adventures = data.GetDict<AdventureModel>("adventures","ID",StaticData.AdventureModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.AdventuresCrew = data.GetDict<AdventureCrewModel>("adv_crew","ID",AdventureCrewModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.AdventuresReward = data.GetDict<AdventureRewardModel>("adv_reward","ID",AdventureRewardModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.BigBoss = data.GetDict<BigBossModel>("bigboss","ID",BigBossModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.BigBossCrew = data.GetDict<BigBossCrew>("bb_crew","ID",BigBossCrew.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.BigBossReward = data.GetDict<BigBossReward>("bb_reward","ID",BigBossReward.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Pets = data.GetDict<PetModel>("pets","ID",PetModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.PetSkins = data.GetDict<PetSkinModel>("pets_skins","ID",PetSkinModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Abilities = data.GetDict<AbilityModel>("abilities","ID",AbilityModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Divisions = data.GetDict<DivisionModel>("divisions","ID",DivisionModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Achievements = data.GetDict<AchievModel>("achievements","ID",AchievModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Sharings = data.GetDict<SharingModel>("sharing","ID",SharingModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
       DataStorage.ShipsSkins = data.GetDict<ShipsSkins>("shipsskins","ID",ShipsSkins.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Encounters = data.GetDict<EncounterModel>("encounters","ID",EncounterModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Potions = data.GetDict<PotionModel>("potions","ID",PotionModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Tasks = data.GetDict<TaskModel>("tasks","ID",TaskModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
	    DataStorage.TaskReward = data.GetDict<TaskRewardModel>("taskrewards","ID",TaskRewardModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
	    DataStorage.Traps = data.GetDict<TrapModel>("traps","ID",TrapModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Actions = data.GetDict<ActionModel>("actions", "ID", ActionModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        // The sections from here to the chest lists are read as plain lists in server order, with
        // no key field.
        DataStorage.UnitAbilities = data.GetList<UnitAblititiesModel>("unitabilities", UnitAblititiesModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Bank = data.GetList<BankModel>("bank", BankModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.ChestParams = data.GetList<ChestData>("chestparams", ChestData.FromJson);
        // Orders chest parameters by ascending SharkScale, so entries with SharkScale 5 and 2
        // compare as 5 - 2 = 3 and the entry with 2 comes first.
        DataStorage.ChestParams.Sort((x, y) => x.SharkScale - y.SharkScale);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.Chests = data.GetList<ChestModel>("chests",ChestModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        DataStorage.PetAbilities = data.GetList<PetAbilityModel>("pets_abils", PetAbilityModel.FromJson);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        // The whole language node has to be stored before SwitchLang runs, because SwitchLang is
        // then called with the language currently set in Options.
        DataStorage.AllLangs = data["lang"];
        DataStorage.SwitchLang(Options.Instance.Lang);
        yield return new UnityEngine.WaitForSeconds(0.05f);
        // Constants are kept as the raw JSON node, not parsed into models. No wait follows, so
        // this line and the quality map below run in the same frame.
        DataStorage.Constants = data["constants"];
	  
	    // Builds a second view of the "chests" section that maps each chest ID to its quality. A
	    // new dictionary replaces any map left from an earlier load.
	    DataStorage.ChestQualities = new Dictionary<int, ChestQuality>();
	    JSONArray ar = data.GetArray("chests");
	    for (var i = 0; i<ar.Count; i++) {
	        // A missing ID becomes 0 and a missing Quality becomes Common. Dictionary.Add throws
	        // on a repeated key, so two entries with the same ID, or two with no ID, throw and end
	        // the coroutine.
	        DataStorage.ChestQualities.Add(ar[i].GetInt("ID", 0), ar[i].GetEnum<ChestQuality>("Quality", ChestQuality.Common));
	    }
    }
    #endregion
}
