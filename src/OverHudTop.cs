/// <summary>
/// Shows the class shield and level badge above a unit; Awake finds both images and SetShield fills
/// them or hides them.
/// </summary>
internal class OverHudTop : UnityEngine.MonoBehaviour {
    private UnityEngine.UI.Image _shield;
    private UnityEngine.UI.Image _level;
        
    public void Awake() {
        _shield = Helper.GetChild<UnityEngine.UI.Image>(gameObject, "shield");
        _level = Helper.GetChild<UnityEngine.UI.Image>(gameObject, "level");
    }

    public void SetShield(StaticData.UnitType type, int level) {
        // UnitType.None hides both the shield and the badge. Other types load the
        // GUI/Shields/<type>2 sprite and write the level into the badge's txt_lvl text.
        if (type == StaticData.UnitType.None) {
            _shield.enabled = false;
            _level.gameObject.SetActive(false);
            return;
        }
        
        _shield.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + type + "2");
        Helper.GetChild<UnityEngine.UI.Text>(_level.gameObject, "txt_lvl").text = level.ToString();
    }
}
