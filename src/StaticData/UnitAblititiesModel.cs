/*
 * Parses one link between a unit and an ability from JSON, returning null for a null node and 0
 * for any missing field.
 */
using utils;

namespace StaticData {
    internal class UnitAblititiesModel {
        public int Ability;

        public int Unit;

        public static UnitAblititiesModel FromJson(JSONNode data) {
            if (data == null) {
                return null;
            }
            return new UnitAblititiesModel {
                Unit = data.GetInt("Unit", 0),
                Ability = data.GetInt("Ability", 0)
            };
        }
    }
}
