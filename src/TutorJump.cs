/*
 * Conditional branch step for the tutorial script. It tests one condition, picked by which keys
 * are set, in a fixed priority: pets, friends, island, building level, unit count, units with a
 * ship, then unconditional. When the condition holds, it calls Tutorial.Jump with the Jump label.
 * The island branch can also jump to JumpElse when its condition fails. Every branch except the
 * building one sets _finished on its first evaluation.
 */
using System.Linq;
using utils;

class TutorJump : TutorAction
{
    private readonly StaticData.BuildingType _buildingType;
    private readonly int _buildingLevel;
    private readonly int _unitsCount;
    private readonly bool _haveNotCrewUnits;
    private readonly int _island;
    private readonly int _friends;
    private readonly bool _checkPets;
    private readonly string _jump;
    private readonly string _jumpElse;
    private bool _finished;

    /// <summary>
    /// The defaults (None, -1, false) switch off their branches; Level defaults to 1.
    /// </summary>
    public TutorJump(JSONNode node)
    {
        _buildingType = node.GetEnum<StaticData.BuildingType>("BuildingType", StaticData.BuildingType.None);
        _buildingLevel = node.GetInt("Level", 1);
        _unitsCount = node.GetInt("UnitsCount", -1);
        _haveNotCrewUnits = node.GetBool("HaveNotCrewUnits", false);
        _island = node.GetInt("Island", -1);
        _friends = node.GetInt("Friends", -1);
        _checkPets = node.GetBool("CheckPets", false);
        _jump = node.GetKey("Jump");
        _jumpElse = node.GetKey("JumpElse");
    }

    public override bool IsFinished()
    {
        return _finished;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_finished)
        {
            return;
        }

        // Collects inventory items holding a pet other than the captain's current one and sorts
        // them by MinUnitLevel in descending order.
        if (_checkPets)
        {
            _finished = true;
            UserData.UserUnit captain = DataStorage.UserShips[0].GetCaptain();
            int skipId = captain.Pet;
            var sortedPets = DataStorage.Inventory
                .Where(x => x.Pet != null && x.Pet.ID != skipId).ToList();
            // The comparer x1 - x0 sorts the highest MinUnitLevel first.
            sortedPets.Sort((x0, x1) => x1.Pet.MinUnitLevel - x0.Pet.MinUnitLevel);
            // Jumps if the captain already has a pet (short-circuits before indexing), or if the
            // highest-requirement pet needs more than the captain's level. Example: pets needing
            // levels 3 and 7 with a level-5 captain and no pet: 7 > 5, so it jumps.
            if (captain.Pet > 0 || sortedPets[0].Pet.MinUnitLevel > captain.Model.Level)
            {
                Tutorial.Instance.Jump(_jump);
            }
        }
        else if (_friends >= 0)
        {
            _finished = true;
            int count = DataStorage.UserFriends.Count(x => x.UserState == StaticData.FriendState.Friend);
            // Counts only entries whose state is Friend; the jump needs at least _friends of them.
            if (count >= _friends)
            {
                Tutorial.Instance.Jump(_jump);
            }            
        }
        else if (_island > 0)
        {
            _finished = true;
            // The comparison is strict. Example: with Island 2, progress 3 jumps to Jump, while
            // progress 2 jumps to JumpElse only if that key is set.
            if (DataStorage.UserProgress.Island > _island)
            {
                Tutorial.Instance.Jump(_jump);
            }
            else if (!string.IsNullOrEmpty(_jumpElse))
            {
                Tutorial.Instance.Jump(_jumpElse);
            }
        }
        else if (_buildingType != StaticData.BuildingType.None)
        {
            // If the building is already at the level, the step jumps without setting _finished.
            // Otherwise the building is read again. If that read reaches the level, the step waits
            // until Timer is zero or less before jumping; if not, it finishes with no jump.
            StaticData.BuildingModel model = UserData.UserBuilding.Building(_buildingType).Model;
            if (model.Level >= _buildingLevel)
            {
                Tutorial.Instance.Jump(_jump);
            }
            else
            {
                UserData.UserBuilding building = UserData.UserBuilding.Building(_buildingType);
                if (building.Model.Level >= _buildingLevel)
                {
                    _finished = building.Timer <= 0;
                    if (_finished)
                    {
                        Tutorial.Instance.Jump(_jump);
                    }
                }
                else
                {
                    _finished = true;
                }
            }
        }
        else if (_unitsCount > 0)
        {
            _finished = true;
            // A UnitsCount of zero or less disables this branch; it jumps when the player owns at
            // least that many units.
            if (DataStorage.UserUnits.Count >= _unitsCount)
            {
                Tutorial.Instance.Jump(_jump);
            }
        }
        else if (_haveNotCrewUnits)
        {
            _finished = true;
            // Jumps only if some unit has a nonzero Ship. If none does, the step still finishes,
            // without jumping.
            UserData.UserUnit userUnit = DataStorage.UserUnits.FirstOrDefault(x => x.Ship != 0);
            if (userUnit == null)
            {
                return;
            }

            Tutorial.Instance.Jump(_jump);
        }
        else
        {
            // With no condition configured, the step always jumps.
            Tutorial.Instance.Jump(_jump);
            _finished = true;
        }
    }
}
