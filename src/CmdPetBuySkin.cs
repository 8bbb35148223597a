/*
 * Buys a pet skin for premium currency, then makes it the pet's active skin locally before
 * base.DoIt.
 */
using utils;

internal class CmdPetBuySkin : NetCommand
{
    private readonly PetModel _pet;
    private readonly PetSkinModel _skin;

    public CmdPetBuySkin(PetModel pet, PetSkinModel skin)
    {
        _pet = pet;
        _skin = skin;
    }

    public override string GetUrl()
    {
        return "pets/skins/buy/" + _skin.ID;
    }

    public override void DoIt()
    {
        DataStorage.UserRes.DecReal(_skin.Cost, "shopping", "buy_skin-" + _skin.Title);
        // This is read before any IsActive flag is changed in this method.
        var currentUserSkin = _pet.GetCurUserSkin();
        // Owned skins are keyed by the pet's Avatar and the skin ID. A missing record is created,
        // so the purchase shows in UserPetSkins at once.
        var userSkin = System.Linq.Enumerable.FirstOrDefault(DataStorage.UserPetSkins, x => x.Pet == _pet.Avatar && x.Skin == _skin.ID);
        if (userSkin == null)
        {
            userSkin = new UserData.UserPetSkin {Pet = _pet.Avatar, Skin = _skin.ID};
            DataStorage.UserPetSkins.Add(userSkin);
        }
        userSkin.IsActive = true;
        currentUserSkin.IsActive = false;
        base.DoIt();
    }
}
