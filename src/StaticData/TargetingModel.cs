/*
 * Targeting static data record: an ID, a title, a UnitType and a set of float values, each read
 * from the JSON key of the same name.
 */
using StaticData;
namespace StaticData

{
    using utils;
    internal class TargetingModel
    {
        public int ID;
        public string Title;
        public UnitType Type;
        public float Distance;
        public float Aim;
        public float Current;
        public float DPS;
        public float OneShot;
        public float TypePriority;
        public float TargetMove;
        public float TargetStand;
        public float NumberOfTarget;
        public float TargetHP;

		/// <summary>
		/// Returns null for a null node. Every number, including NumberOfTarget, is read with
		/// GetFloat, and nothing in this class combines the values.
		/// </summary>
		public static TargetingModel FromJson(JSONNode data)
        {
            if (data == null) return null;
            return new TargetingModel
            {
                ID = data.GetInt("ID"),
                Type = data.GetEnum<UnitType>("Type"),
                Title = data.GetKey("Title", string.Empty),
                Distance = data.GetFloat("Distance"),
                Aim = data.GetFloat("Aim"),
                Current = data.GetFloat("Current"),
                DPS = data.GetFloat("DPS"),
                OneShot = data.GetFloat("OneShot"),
                TypePriority = data.GetFloat("TypePriority"),
                TargetMove = data.GetFloat("TargetMove"),
                TargetStand = data.GetFloat("TargetStand"),
                NumberOfTarget = data.GetFloat("NumberOfTarget"),
                TargetHP = data.GetFloat("TargetHP"),
            };
        }
    }
}
