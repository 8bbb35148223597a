/*
 * Marks one adventure on an act road. A boss adventure shows a star, and any other type shows a
 * chest. The arrow appears only on the adventure whose act and island match the user's current
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;

class ActRoadItem : MonoBehaviour {
    private Image _chest;
    private Image _arrow;
    private Image _star;

    private void Awake() {
        if(_chest != null) {
            return;
        }

        _chest = Helper.GetChild<Image>(gameObject, "chest");
        _arrow = Helper.GetChild<Image>(gameObject, "arrow");
        _star = Helper.GetChild<Image>(gameObject, "star");
    }

    public void Setup(StaticData.AdventureModel adventure) {
        _chest.enabled = (adventure.Type != StaticData.AdventureType.Boss);
        // The star is always the opposite of the chest, so exactly one of the two is shown.
        _star.enabled = !_chest.enabled;

        var userProgress = DataStorage.UserProgress;
        _arrow.enabled = userProgress.Act == adventure.Act && userProgress.Island == adventure.Island;
    }
}
