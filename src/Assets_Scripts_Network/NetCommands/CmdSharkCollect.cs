/*
 * Asks the server to collect the shark's result. When the answer carries UserShark, the local
 * shark state is refreshed and the supplied callback runs; otherwise the callback is never
 * invoked.
 */
using utils;

namespace Assets_Scripts_Network.NetCommands
{
    class CmdSharkCollect : NetCommand
    {
        private readonly System.Action _onCollectFinish;
        public CmdSharkCollect(System.Action onCollectFinish)
        {
            _onCollectFinish = onCollectFinish;
        }

        public override string GetUrl()
        {
            return "user/shark/collect";
        }

        public override bool OnComplete(JSONNode answer, JSONArray errors)
        {
            if (answer["UserShark"] != null)
            {
                DataStorage.UserShark.Update(answer["UserShark"]);
                // The callback runs only after the update, so it sees the new shark state.
                _onCollectFinish();
            }
            return base.OnComplete(answer, errors);
        }
    }
}
