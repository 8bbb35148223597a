/*
 * Tutorial step that applies a numeric filter on start. It uses the current screen if that is
 * Inventory; otherwise it uses the map_ship screen, but only when that screen is visible.
 */
using utils;

class TutorSetCrewFilter : TutorAction
{
    private int _filter;

    public TutorSetCrewFilter(JSONNode node)
    {
        // Read as an integer from the Filter key and passed unchanged to SetFilter.
        _filter = node.GetInt("Filter");
    }

    public override void DoStart()
    {
        base.DoStart();
        Inventory inventory = Tutorial.Instance.UI.GetCurScreen() as Inventory;
        if (inventory != null)
        {
            inventory.SetFilter(_filter);
        }
        else
        {
            Ship ship = Tutorial.Instance.UI.GetScreen("map_ship") as Ship;
            if (ship != null && ship.Visible)
            {
                ship.SetFilter(_filter);
            }
        }
    }
}
