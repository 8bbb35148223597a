/*
 * Shows the three star toggles of a boss adventure and hides the whole star group for any other
 * adventure type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class AdventureStars : MonoBehaviour {
    public List<Toggle> GetStars() {
        return new List<Toggle>{Helper.GetChild<Toggle>(gameObject, "star0"), Helper.GetChild<Toggle>(gameObject, "star1"), Helper.GetChild<Toggle>(gameObject, "star2")};
    }

    /// <summary>
    /// A star is lit when the record reaches its tier, so Stars at Second lights star0 and star1;
    /// with no record (null userAdv) all three stay off.
    /// </summary>
    public void Setup(StaticData.AdventureModel model, UserData.UserAdventure userAdv) {
        if (model.Type == StaticData.AdventureType.Boss) {
            gameObject.SetActive(true);
            var toggle = Helper.GetChild<Toggle>(gameObject, "star0");
            toggle.isOn = userAdv != null && userAdv.Stars >= StaticData.AdvStars.First;
            toggle = Helper.GetChild<Toggle>(gameObject, "star1");
            toggle.isOn = userAdv != null && userAdv.Stars >= StaticData.AdvStars.Second;
            toggle = Helper.GetChild<Toggle>(gameObject, "star2");
            toggle.isOn = userAdv != null && userAdv.Stars >= StaticData.AdvStars.Third;
        } else {
            gameObject.SetActive(false);
        }
    }
}
