/*
 * Shows one adventure on the island map: Setup stores its model, decides whether the player may
 * open it, routes the info item's click to OnClick, and for boss adventures spawns the first hero
 * of its unit crew under BossPlace.
 */
using System.Linq;

using UnityEngine;


internal class AdventureView : MonoBehaviour {
    private UnitView _boss;

    public Transform BossPlace;

    public System.Action<AdventureView> OnClick;

    public bool CanClick { get; private set; }

    public bool IsBoss { get; private set; }

    public StaticData.AdventureModel Adventure { get; private set; }

    private void Awake() {
    }

    public void Setup(StaticData.AdventureModel model, CharactersStorage storage) {
        Adventure = model;

        UserData.UserProgress progress = DataStorage.UserProgress;
        UserData.UserAdventure userAdventure = DataStorage.UserAdventures.FirstOrDefault(x => x.Model == model);
        // Open when the user has a record for this adventure or it is their current act and
        // island.
        CanClick = userAdventure != null ||
                  (progress.Act == model.Act &&
                   progress.Island == model.Island);
        GetComponentInChildren<EncounterInfoItem>().Setup(model, () => OnClick(this));

        // Once SetBossView has run, later Setup calls skip this block and keep the earlier IsBoss
        // value.
        if (model.Type == StaticData.AdventureType.Boss && _boss == null) {
            var crews = DataStorage.AdventuresCrew.Values
                                   .Where(x => x.Adventure == Adventure.ID &&
                                               x.Type == StaticData.CrewType.Unit);
            foreach (StaticData.AdventureCrewModel c in crews) {
                StaticData.UnitModel unit = DataStorage.Units[c.CrewID];
                if (unit.UnitType == StaticData.UnitType.Hero) {
                    IsBoss = true;
                    storage.Instantiate(unit, SetBossView);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Callback from storage.Instantiate; worldPositionStays false keeps the view's local offsets
    /// under BossPlace, and each clip is removed only when present.
    /// </summary>
    private void SetBossView(UnitView view) {
        _boss = view;
        _boss.transform.SetParent(BossPlace, false);
        _boss.SetUnitType(StaticData.UnitType.None, 0, Team.Neutral);
        Animation anim = _boss.GetComponentInChildren<Animation>();
        if (anim.GetClip("walk") != null) anim.RemoveClip("walk");
        if (anim.GetClip("throw") != null) anim.RemoveClip("throw");
        if (anim.GetClip("ability1") != null) anim.RemoveClip("ability1");
    }
}
