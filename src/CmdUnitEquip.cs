/*
 * Puts an equipment item or pet into a unit slot, or empties the slot when the item is null. The
 * unit is updated locally before base.DoIt.
 */
using utils;

internal class CmdUnitEquip : NetCommand
{
    private readonly UserData.UserUnit _unit;
    private readonly UserData.UserEquip _equip;
    private readonly int _slot;

    public CmdUnitEquip(UserData.UserUnit unit, UserData.UserEquip equip, int slot)
    {
        _unit = unit;
        _equip = equip;
        _slot = slot;
        // Slot 2 is remapped to 4, so the URL and DoIt both use the pet slot.
        if (_slot == 2) _slot = 4;
    }

    public override string GetUrl()
    {
        // Sends 0 when unequipping; an item without Equip sends its Pet ID instead.
        long id = _equip != null ? (_equip.Equip != null ? _equip.Equip.ID : _equip.Pet.ID) : 0;
        return "equip/wear/" + id + "/" + _unit.Idx + "/" + _slot;
    }

    public override void DoIt()
    {
        if (_equip != null) _equip.IsNew = false;
        // Slots 1 and 3 read _equip.Equip, so it must be set whenever an item is given for them.
        if (_slot == 1)
        {
            _unit.MainHand = _equip != null ? _equip.Equip.ID : 0;
        }
        else if (_slot == 3)
        {
            _unit.Cloth = _equip != null ? _equip.Equip.ID : 0;
        }
        else if (_slot == 4)
        {
            _unit.Pet = _equip != null ? _equip.Pet.ID : 0;
        }
        base.DoIt();
        if (!Tutorial.IsDopTutorComplete(DopTutors.Equip)) 
        { 
            Tutorial.SetDopTutorCompleted(DopTutors.Equip); 
        }
        if (_equip != null && _equip.Equip != null && _equip.Equip.Quality > 2)
        {
            Helper.AnaliticsEvent("equip", "dressEquip", _equip.Equip.Quality.ToString());
        }
    }
} 
