// глоток из бутылки
using System.Linq;
using utils;

internal class CmdDrinkPotion : NetCommand
{
    private readonly UserData.UserUnit _unit;
    private readonly PotionModel _pot;

    /// <summary>
    /// This constructor suits energy potions, because the energy branch of GetUrl is the only one
    /// that does not read _unit.
    /// </summary>
    public CmdDrinkPotion(PotionModel pot)
    {
        _pot = pot;
    }

    public CmdDrinkPotion(UserData.UserUnit unit, PotionModel pot)
    {
        _unit = unit;
        _pot = pot;
    }

    public override string GetUrl()
    {
        return _pot.Type == StaticData.PotionType.Energy
                   ? "voodoo/energy/" + _pot.ID
                   : "voodoo/drink/" + _pot.ID + "/" + _unit.Idx;
    }

    private void DrinkExpPotion()
    {
        var levelup = false;
        // кэшируем энергию - для сравнения в случае если наш юнит станет
        // героем и максимальная энергия вырастет
        var lastEnergy = DataStorage.UserProgress.GetEnergyCap();
        var exp2 = _pot.Value;
        _unit.Exp += exp2;

        // Each pass spends the current model's ExpLevel and switches to the next-level model with
        // the same Avatar, so one potion can raise several levels. For example, ExpLevel 100 and
        // Exp 40 plus a 150 potion gives 190: one level up with 90 left, then the new model's
        // threshold is checked.
        while (_unit.Exp >= _unit.Model.ExpLevel)
        {
            // чтобы можно было принудительно повысить уровень до 10го - 20го ... 30го
            if (_unit.Model.Level % 10 == 0)
            {
                // Exp is pinned at the threshold instead of carrying over, so a unit on a level
                // divisible by 10 stays there with a full bar.
                _unit.Exp = _unit.Model.ExpLevel;
                break;
            }

            StaticData.UnitModel next = DataStorage.Units.Values.FirstOrDefault(x => x.Level == _unit.Model.Level + 1 && x.Avatar == _unit.Model.Avatar);
            if (next != null)
            {
                DataStorage.ObjectivesAddLevelup(_unit.Model.Avatar);
                _unit.Exp -= _unit.Model.ExpLevel; // обнуляем больше не нужный остаток
                _unit.Model = next; // делаем уже следующего юнита
                if (_unit.Model.UnitType == StaticData.UnitType.Hero)
                {
                    // Only hero models gain five talents and set levelup, so the energy and
                    // congratulation step below runs only for heroes.
                    _unit.Talents += 5;
                    levelup = true;
                }
            }
            else
            {
                // With no next-level model for this Avatar, Exp is pinned at the threshold the
                // same way.
                _unit.Exp = _unit.Model.ExpLevel;
                break;
            }
        }

        DataStorage.ObjectivesDrinkPotions(1);
        base.DoIt();
        Tutorial.SetDopTutorCompleted(DopTutors.ExpPotions);

        if (levelup)
        {
            // The energy cap is re-read after this call, and only a rise is added to current
            // energy; for example, a cap going from 50 to 55 adds 5.
            UserData.UserUnit.GetMaxHeroLevel(true);
            // если энергия выросла - растим и текущую
            var curEnergy = DataStorage.UserProgress.GetEnergyCap();
            if (curEnergy > lastEnergy)
                DataStorage.UserRes.Energy += curEnergy - lastEnergy;
            GratsWindow.CheckGratsAndShow(StaticData.SharingType.LevelUp, _unit.Model.ID);
        }
    }

    private void DrinkEnergyPotion()
    {
        DataStorage.UserRes.Energy += _pot.Value;
        // The clamp runs after adding, so energy that was already above the cap also ends at the
        // cap.
        if (DataStorage.UserRes.Energy > DataStorage.UserProgress.GetEnergyCap())
            DataStorage.UserRes.Energy = DataStorage.UserProgress.GetEnergyCap();
        base.DoIt();
    }

    public override void DoIt()
    {
        UserData.UserEquip potion = UserData.UserEquip.FindPotion(_pot.ID);
        // The stack is decremented before the effect is applied and removed from the inventory at
        // zero; each branch below calls base.DoIt exactly once.
        potion.Count--;
        if (potion.Count == 0)
            DataStorage.Inventory.Remove(potion);

        if (_pot.Type == StaticData.PotionType.Exp)
            DrinkExpPotion();
        else if (_pot.Type == StaticData.PotionType.Energy)
            DrinkEnergyPotion();
        else
            base.DoIt();
    }
}
