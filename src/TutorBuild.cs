/*
 * Tutorial step that waits for a building to reach a required level while the inherited spoken
 * head points at it. The head is shown only while the current screen is named island, in any
 * letter case, and its arrow is hidden once the level is reached. The step ends as soon as
 * IsFinished sees the level met.
 */
using UnityEngine;

internal class TutorBuild : TutorSpokenHead
{
    private readonly int _level;
    private readonly StaticData.BuildingType _buildingType;

    public TutorBuild(utils.JSONNode node) : base(node)
    {
        _level = node.GetInt("Level", 0);
        _buildingType = node.GetEnum("BuildingType", StaticData.BuildingType.None);
    }

    public override void DoStart()
    {
        base.DoStart();
        if (_spokenHead != null)
        {
            var building = UserData.UserBuilding.Building(_buildingType);
            if (building.Model.Level >= _level && _buildingView != null)
                _spokenHead.SetArrowVisible(false);
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_spokenHead != null && _buildingView != null)
        {
            var screen = Tutorial.Instance.UI.GetCurScreen();
            _spokenHead.Visible = screen != null && screen.name.ToLowerInvariant() == "island";
            if (_spokenHead.Visible)
            {
                var building = UserData.UserBuilding.Building(_buildingType);
                _spokenHead.SetArrowVisible(building.Model.Level < _level && _buildingView != null);
            }
        }
    }

    /// <summary>
    /// Not a pure check: each call that finds the level reached also calls DoFinish.
    /// </summary>
    public override bool IsFinished()
    {
        var building = UserData.UserBuilding.Building(_buildingType);
        var yep = building.Model.Level >= _level;
        if (yep) DoFinish();
        return yep;
    }
}
