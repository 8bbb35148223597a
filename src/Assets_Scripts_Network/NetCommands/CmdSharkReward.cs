/*
 * Requests a generated shark reward with NeedLock set, then copies the returned UserShark and
 * restarts the shark timer from the current timestamp.
 */
using utils;

namespace Assets_Scripts_Network.NetCommands
{
    class CmdSharkReward : NetCommand
    {
        public CmdSharkReward()
        {
            NeedLock = true;
        }

        public override string GetUrl()
        {
            return "user/shark/generate-reward";
        }

        public override bool OnComplete(JSONNode answer, JSONArray errors)
        {
            DataStorage.UserShark.Update(answer["UserShark"]);
            DataStorage.UserShark.Timer = UnixTimeStamp.TimeStamp;
            return base.OnComplete(answer, errors);
        }
    }
}
