/*
 * Hero selection for three fixed units, each the level-1 unit whose Prefub is "bar_king",
 * "lychnica" or "boec". OnShow fills name and stats slots 0 to 2 in that order. Play buttons pick
 * the hero through CmdChoiceHero, put the matching user unit on the crew of the first user ship,
 * and return to the previous screen. Buttons named after a prefab open the unit info screen for
 * that unit.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using StaticData;

class ChoiseHero : GuiScreen
{
    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        UnitModel templateUnit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "bar_king");
        // If no level-1 unit matches, that slot's name and stats are left as they are.
        if (templateUnit != null)
        {
            GetChild<Text>("txt_name0").text = Lang.Get(templateUnit.Title);
            GetChild<ChoiceHeroItem>("params0").Setup(templateUnit);
        }

        templateUnit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "lychnica");
        if (templateUnit != null)
        {
            GetChild<Text>("txt_name1").text = Lang.Get(templateUnit.Title);
            GetChild<ChoiceHeroItem>("params1").Setup(templateUnit);
        }

        templateUnit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "boec");
        if (templateUnit != null)
        {
            GetChild<Text>("txt_name2").text = Lang.Get(templateUnit.Title);
            GetChild<ChoiceHeroItem>("params2").Setup(templateUnit);
        }
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_play_bar_king")
        {
            UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "bar_king");
            if (model != null)
            {
                new CmdChoiceHero(model).DoIt();
                // The user unit whose Model.ID matches the chosen model goes to the crew of
                // DataStorage.UserShips[0], so at least one user ship must exist.
                UserData.UserUnit unit = DataStorage.UserUnits.Find(x => x.Model.ID == model.ID);
                new CmdShipCrew(unit, DataStorage.UserShips[0]).DoIt();

             }
            // Goes back to the previous screen even when no matching model was found.
            _manager.MoveScreenBack();
        }
        else if (btn.name == "btn_play_lychnica")
        { 
            // Unlike the bar_king branch, this branch and the boec branch switch to the "waiting"
            // screen before sending the commands, then move back.
            ScreenManager.Instance.SwitchScreen("waiting");
            UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "lychnica");
            if (model != null)
            {
                new CmdChoiceHero(model).DoIt();
                UserData.UserUnit unit = DataStorage.UserUnits.Find(x => x.Model.ID == model.ID);
                new CmdShipCrew(unit, DataStorage.UserShips[0]).DoIt();
            }
            _manager.MoveScreenBack();
        }
        else if (btn.name == "btn_play_boec")
        {
           ScreenManager.Instance.SwitchScreen("waiting");
            UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "boec");
            if (model != null)
            {
                new CmdChoiceHero(model).DoIt();
                UserData.UserUnit unit = DataStorage.UserUnits.Find(x => x.Model.ID == model.ID);
                new CmdShipCrew(unit, DataStorage.UserShips[0]).DoIt();
            }
            _manager.MoveScreenBack();
        }
        else if (btn.name == "bar_king")
        {
            // Info buttons send the model ID after the screen name, separated by two spaces, as
            // the screen switch parameter.
            UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "bar_king");
             if (model != null)
                 _manager.SwitchScreen("unit_info  " + model.ID);
        }
        else if (btn.name == "lychnica")
        {
            UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "lychnica");
            if (model != null)
                _manager.SwitchScreen("unit_info  " + model.ID);
        }
        else if (btn.name == "boec")
        {
            UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "boec");
            if (model != null)
                _manager.SwitchScreen("unit_info  " + model.ID);
        }
        else
        {
            // Any other button falls through to GuiScreen handling.
            base.OnBtnClick(btn);
        }
    }
    
}
