/*
 * Switches a pet to a skin the player already owns, finding the owned record by skin ID and pet
 * Avatar.
 */
using utils;

internal class CmdPetSkinActivate : NetCommand
{
    private readonly PetModel _pet;
    private readonly PetSkinModel _skin;

    public CmdPetSkinActivate(PetModel pet, PetSkinModel skin)
    {
        _pet = pet;
        _skin = skin;
    }

    public override string GetUrl()
    {
        return "pets/skins/activate/" + _skin.ID;
    }

    public override void DoIt()
    {
        var currentUserSkin = _pet.GetCurUserSkin();
        var userSkin = System.Linq.Enumerable.FirstOrDefault(DataStorage.UserPetSkins, x => x.Skin == _skin.ID && x.Pet == _pet.Avatar);
        // Without an owned record nothing changes locally, yet base.DoIt still runs.
        if (userSkin != null)
        {
            userSkin.IsActive = true;
            currentUserSkin.IsActive = false;
        }
        base.DoIt();
    }
}
