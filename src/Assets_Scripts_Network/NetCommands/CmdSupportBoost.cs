/*
 * Buys an instant full reload of a support with premium currency. DoIt refills Count to the
 * model's Capacity, zeroes the free reload timer and charges a flat RealCost before base.DoIt.
 */
using utils;

namespace Assets_Scripts_Network.NetCommands
{
    class CmdSupportBoost : NetCommand
    {
        private readonly UserData.UserSupport _support;
        public CmdSupportBoost(UserData.UserSupport support)
        {
            _support = support;
        }

        public override string GetUrl()
        {
            return "armory/supports/" + _support.Model.ID + "/payablereload/real";
        }

        public override void DoIt()
        {
            var model = _support.Model;
            _support.FreeReloadTimer = 0;
            _support.Count = _support.Model.Capacity;
            DataStorage.UserRes.DecReal(model.RealCost, "war", "speedup_support");
            base.DoIt();
        }
    }
}
