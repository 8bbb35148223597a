/*
 * Speeds up the shark. DoIt charges the client-side price and resets the timer before base.DoIt,
 * and OnComplete reconciles the charge when the server reports a different price.
 */
using UnityEngine;
using utils;

namespace Assets_Scripts_Network.NetCommands
{
    class CmdSharkSpeedup : NetCommand
    {
        private readonly int _price;
        public CmdSharkSpeedup(int price)
        {
            _price = price;
        }

        public override string GetUrl()
        {
            return "user/shark/speedup";
        }

        public override void DoIt()
        {
            DataStorage.UserRes.DecReal(_price, "island", "speedup_shark");
            DataStorage.UserShark.Timer = UnixTimeStamp.TimeStamp;
            base.DoIt();
        }

        public override bool OnComplete(JSONNode answer, JSONArray errors)
        {
            var serverPrice = answer.GetInt("Price", 0);
            if (serverPrice > 0 && serverPrice != _price)
            {
                Helper.Log("SpeedUp server price: " + serverPrice + " (" + (_price - serverPrice) + ")");
                // Only the difference is charged, so the two DecReal amounts add up to the server
                // price: _price 10 and Price 12 pass 2, while Price 8 passes -4. A missing or zero
                // Price skips this step.
                DataStorage.UserRes.DecReal(serverPrice - _price, "island", "speedup_shark");
                
            }
            return base.OnComplete(answer, errors);
        }
    }
}
