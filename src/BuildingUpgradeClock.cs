/*
 * Writes a time value as readable timespan text into the first child Text component, which Awake
 * looks up once.
 */
using UnityEngine.UI;

public class BuildingUpgradeClock : GuiNode
{
    private Text _clockText;

    public BuildingUpgradeClock() { }

    public void Awake()
    {
        _clockText = GetComponentInChildren<Text>();
    }

    public void ShowTimer(int time)
    {
        _clockText.text = UnixTimeStamp.GetReadableTimeSpan(time);
    }
}
