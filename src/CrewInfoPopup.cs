/*
 * Fills a crew info popup with a unit's name, damage text, experience text and experience bar, and
 * flips and offsets it with SetPosition to fit its anchor.
 */
using UnityEngine;
using UnityEngine.UI;

class CrewInfoPopup : MonoBehaviour {

	private Text _name;
    private Text _expa;
    private Text _damage;
    private Slider _expaVal;
    private Image _border;

    /// <summary>
    /// Child lookups run only once; later calls return early when _name is already set.
    /// </summary>
    private void Awake() {
        if (_name != null) {
            return;
        }

        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _expa = Helper.GetChild<Text>(gameObject, "txt_expa");
        _damage = Helper.GetChild<Text>(gameObject, "txt_damage");
        _expaVal = Helper.GetChild<Slider>(gameObject, "expa");
        _border = Helper.GetChild<Image>(gameObject, "border");
    }

    /// <summary>
    /// Vertical flips the border upside down and raises the popup by its height. Horisontal mirrors
    /// it sideways and shifts it left by its width. Both does the two together, and any other value
    /// only resets the border.
    /// </summary>
    public void SetPosition(PopupPosition pos) {
        if (pos == PopupPosition.Vertical) {
            _border.transform.localScale = new Vector3(1, -1, 1);
            Vector3 p = transform.localPosition;
            p.y += GetComponent<RectTransform>().rect.height;
            transform.localPosition = p;
        } else if (pos == PopupPosition.Horisontal) {
            _border.transform.localScale = new Vector3(-1, 1, 1);
            Vector3 p = transform.localPosition;
            p.x -= GetComponent<RectTransform>().rect.width;
            transform.localPosition = p;
        } else if (pos == PopupPosition.Both) {
            _border.transform.localScale = new Vector3(-1, -1, 1);
            Vector3 p = transform.localPosition;
            p.y += GetComponent<RectTransform>().rect.height;
            p.x -= GetComponent<RectTransform>().rect.width;
            transform.localPosition = p;
        } else {
            _border.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// The bar's maximum is the model's ExpLevel and its value is the unit's current Exp. The
    /// damage text comes from the controller, and the gained experience comes from the caller.
    /// </summary>
    public void Show(UnitController unit, UserData.UserUnit userUnit, int expa) {
        StaticData.UnitModel m = userUnit.Model;
        _name.text = Lang.Get(m.Title);
        _damage.text = string.Format(Lang.Get("unit_gain_dmg"), unit.DoesDamage);

        _expa.text = string.Format(Lang.Get("unit_gain_exp"), expa);
        _expaVal.maxValue = m.ExpLevel;
        _expaVal.value = userUnit.Exp;
    }

}
