/*
 * Downloads one slice of user state, chosen by a UserSync value, and rebuilds the matching
 * DataStorage data from the answer. The constructor sets ShardCommand for every slice except
 * Friends. GetUrl maps the value to a path through RequestUrl, and the switch in OnComplete parses
 * the answer into storage. Whatever slice was loaded, every call ends by reporting to
 * DataLoader.OnUserChunkLoaded after storage is updated and before base.OnComplete.
 */
using System.Collections.Generic;
using System.Linq;
using utils;

internal class CmdRequestUser : NetCommand
{
    private readonly UserSync _what;

    public CmdRequestUser(UserSync what)
    {
        _what = what;
        ShardCommand = _what != UserSync.Friends;
    }

    public override string GetUrl()
    {
        // RequestUrl is indexed by the enum's integer value, so the array order must follow
        // UserSync's declared values. A value past the array's end throws
        // IndexOutOfRangeException.
        return RequestUrl[(int) _what];
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        switch (_what)
        {
            case UserSync.Inventory:
                // Inventory, Mail, Ships, Adventures, Achievs, Buildings and Units swap in a new
                // list object, so code still holding the old list keeps the old contents.
                // HeroAbils, Potions, Garbage, Prefs, Sharing, Craft, PetSkins, Tasks, Encounters
                // and Support instead clear and refill their existing collection.
                DataStorage.Inventory = new List<UserData.UserEquip>();
                // An empty array leaves the collection empty after the reset.
                var arr = answer.GetArray("Bag");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.Inventory.Add(UserData.UserEquip.FromJson(arr[i]));
                }
                break;
            case UserSync.Mail:
                DataStorage.UserMails = new List<UserData.UserMail>();
                arr = answer.GetArray("UserMails");
                for (int i = 0; i < arr.Count; i++)
                {
                    var mail = new UserData.UserMail();
                    mail.Update(arr[i]);
                    DataStorage.UserMails.Add(mail);
                }
                // After loading, mail is sorted ascending by When.
                DataStorage.UserMails = DataStorage.UserMails.OrderBy(o => o.When).ToList();
                break;
            case UserSync.Boss:
                // The boss object is created on the first load and updated in place afterwards, so
                // existing references to it stay current.
                if (DataStorage.UserBoss == null)
                {
                    DataStorage.UserBoss = UserData.UserBoss.FromJson(answer["Bigboss"]);
                }
                else
                {
                    DataStorage.UserBoss.Update(answer["Bigboss"]);
                }
                break;
            case UserSync.Ships:
                DataStorage.UserShips = new List<UserData.UserShip>();
                arr = answer.GetArray("Ships");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserShips.Add(UserData.UserShip.FromJson(arr[i]));
                }
                break;
            case UserSync.Adventures:
                DataStorage.UserAdventures = new List<UserData.UserAdventure>();
                arr = answer.GetArray("Adventures");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserAdventures.Add(UserData.UserAdventure.FromJson(arr[i]));
                }
                break;
            // Res, Progress and Stats pass the whole answer to Update rather than a named field.
            case UserSync.Res:
                DataStorage.UserRes.Update(answer);
                break;
            case UserSync.Progress:
                DataStorage.UserProgress.Update(answer);
                break;
            case UserSync.Stats:
                DataStorage.UserStats.Update(answer);
                break;
            case UserSync.HeroAbils:
                DataStorage.HeroAbilities.Clear();
                arr = answer.GetArray("HeroAbilities");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.HeroAbilities.Add(UserData.HeroAbility.FromJson(arr[i]));
                }
                break;
            case UserSync.Objectives:
                // Objectives are merged by position. Existing entries are updated, extra server
                // entries are appended, and local entries past the server's count are left as they
                // are. For example, with 3 local and 2 from the server, the first two are updated
                // and the third is kept.
                arr = answer.GetArray("Objectives");
                for (int i = 0; i < arr.Count; i++)
                {
                    if (i >= DataStorage.Objectives.Count)
                    {
                        DataStorage.Objectives.Add(UserObjective.FromJson(arr[i]));
                    }
                    else
                    {
                        DataStorage.Objectives[i].Update(arr[i]);
                    }
                }
                break;
            case UserSync.Potions:
                DataStorage.UserPotions.Clear();
                arr = answer.GetArray("UserPotions");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserPotions.Add(UserData.UserPotion.FromJson(arr[i]));
                }
                break;
            case UserSync.Garbage:
                DataStorage.Garbages.Clear();
                arr = answer.GetArray("Garbage");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.Garbages.Add(UserData.UserGarbage.FromJson(arr[i]));
                }
                break;
            case UserSync.Shark:
                // Shark and Chest update their existing objects from the UserShark and UserChest
                // fields.
                DataStorage.UserShark.Update(answer["UserShark"]);
                break;
            case UserSync.Prefs:
                DataStorage.UserPrefs.Clear();
                arr = answer.GetArray("UserPrefs");
                for (int i = 0; i < arr.Count; i++)
                {
                    // Each pref is read from its Key and Value fields, defaulting to empty
                    // strings.
                    DataStorage.UserPrefs.Add(arr[i].GetKey("Key", string.Empty), arr[i].GetKey("Value", string.Empty));
                }
                break;
            case UserSync.Sharing:
                DataStorage.UserSharing.Clear();
                arr = answer.GetArray("UserSharing");
                for (int i = 0; i < arr.Count; i++)
                {
                    // Sharing holds the IDs of claimed shares as plain integers.
                    DataStorage.UserSharing.Add(arr[i].AsInt);
                }
                break;
            case UserSync.Craft:
                DataStorage.Crafts.Clear();
                arr = answer.GetArray("UserCraft");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.Crafts.Add(UserData.UserCraft.FromJson(arr[i]));
                }
                break;
            case UserSync.PetSkins:
                DataStorage.UserPetSkins.Clear();
                arr = answer.GetArray("PetsSkins");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserPetSkins.Add(UserData.UserPetSkin.FromJson(arr[i]));
                }
                break;
            case UserSync.Tasks:
                DataStorage.UserTasks.Clear();
                arr = answer.GetArray("UserTasks");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserTasks.Add(UserData.UserTask.FromJson(arr[i]));
                }
                break;
            case UserSync.Encounters:
                DataStorage.UserEncounters.Clear();
                arr = answer.GetArray("UserEncounters");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserEncounters.Add(UserData.UserEncounter.FromJson(arr[i]));
                }
                break;
            case UserSync.Actions:
                // Actions replaces UserAction with a new object built from the UserAction field.
                DataStorage.UserAction = UserData.UserAction.FromJson(answer["UserAction"]);
                break;
            case UserSync.Achievs:
                DataStorage.UserAchievs = new List<UserData.UserAchiev>();
                arr = answer.GetArray("Achievements");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserAchievs.Add(UserData.UserAchiev.FromJson(arr[i]));
                }
                break;
            case UserSync.Support:
                DataStorage.UserSupports.Clear();
                arr = answer.GetArray("Support");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserSupports.Add(UserData.UserSupport.FromJson(arr[i]));
                }
                break;
            case UserSync.Buildings:
                DataStorage.UserBuildings = new List<UserData.UserBuilding>();
                arr = answer.GetArray("Buildings");
                for (int i = 0; i < arr.Count; i++)
                {
                    // Buildings and Mail are built with a parameterless constructor plus Update
                    // rather than FromJson.
                    var building = new UserData.UserBuilding();
                    building.Update(arr[i]);
                    DataStorage.UserBuildings.Add(building);
                }
                break;
            case UserSync.Units:
                DataStorage.UserUnits = new List<UserData.UserUnit>();
                arr = answer.GetArray("Units");
                for (int i = 0; i < arr.Count; i++)
                {
                    DataStorage.UserUnits.Add(UserData.UserUnit.FromJson(arr[i]));
                }
                break;
            case UserSync.Friends:
                // Friends are merged, not rebuilt. The list is created only when missing and is
                // never cleared here, and a friend is appended only when IndexOf finds no equal
                // entry. Whether a duplicate is caught therefore depends on UserFriend's equality.
                if (DataStorage.UserFriends == null) DataStorage.UserFriends = new List<UserData.UserFriend>();
                arr = answer.GetArray("Friends");
                for (int i = 0; i < arr.Count; i++)
                {
                    var friend = new UserData.UserFriend();
                    friend.Update(arr[i]);
                    if (DataStorage.UserFriends.IndexOf(friend) == -1)
                        DataStorage.UserFriends.Add(friend);
                }
                DataStorage.UserInfo.RewardsCount = answer.GetInt("RewardsCount");
                break;
            case UserSync.Chest:
                DataStorage.UserChest.Update(answer["UserChest"]);
                break;
            case UserSync.Time:
                UnixTimeStamp.SetServerDelta(answer.GetLong("Time"));
                break;
        }
        DataLoader.OnUserChunkLoaded();
        return base.OnComplete(answer, errors);
    }
#region Static stuff
    /// <summary>
    /// Holds one path per UserSync value in enum order. The friends path is the only one requested
    /// with ShardCommand false.
    /// </summary>
    private static readonly string[] RequestUrl =
    {
            "user/bag",
            "mail/get",
            "bigboss",
            "user/ships",
            "user/adventures",
            "user/res",
            "user/progress",
            "user/stats",
            "user/heroabilities",
            "user/objectives",
            "user/potions",
            "garbage",
            "user/shark",
            "user/prefs",
            "user/sharing",
            "user/craft",
            "pets/skins",
            "user/tasks",
            "user/encounters",
            "actions",
            "user/achievements",
            "user/support",
            "user/buildings",
            "user/units",
            "friends",
            "server/time",
            "user/chest"
        };
#endregion
}
