/*
 * Starts a big-boss fight with the first user ship. When the server answers, it notifies an
 * invited friend, switches the static BattleScreensManager fields to boss mode, spends one try,
 * logs analytics and loads the arena scene.
 */
using System;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

internal class CmdBossStart : NetCommand
{
    public CmdBossStart()
        : base()
    {
        NeedLock = true;
    }

    public override string GetUrl()
    {
        // This reads UserShips[0], so at least one ship must exist.
        return "bigboss/start/" + DataStorage.UserBoss.Boss.ID + "/" + DataStorage.UserShips[0].Idx;
    }

    public override bool OnComplete(utils.JSONNode answer, utils.JSONArray errors)
    {
        // The rest of the method runs whatever res holds, and res is returned at the end.
        var res = base.OnComplete(answer, errors);
        if (DataStorage.UserBoss.Friend != null)
        {
            // The friend's BossTimer is stamped only inside this callback, after the friend
            // request answers. CmdBossFriendReset sets it back to zero.
            Net.RequestToMain("friends/bigboss/" + DataStorage.UserBoss.Friend.FriendId, new Action<utils.JSONNode>((node) =>
            {
                Helper.Log(node.ToString());
                DataStorage.UserBoss.Friend.BossTimer = UnixTimeStamp.TimeStamp;
                Helper.AnaliticsEvent("other", "bigboss_invite_friend", DataStorage.UserBoss.Boss.Order.ToString());
            }));
        }
        BattleScreensManager.TestRun = false;
        // AdventureId -1 and BossMode true set up boss mode, and the grid is fixed rather than
        // read from an adventure.
        BattleScreensManager.AdventureId = -1;
        BattleScreensManager.Arena = null;
        BattleScreensManager.PvpCrew = null;
        BattleScreensManager.EncounterId = 0;
        BattleScreensManager.EncounterCrew = null;
        BattleScreensManager.BossMode = true;
        BattleScreensManager.AdvScenePrefub = DataStorage.UserBoss.Boss.Scene;
        BattleScreensManager.BattleGrid = "default_boss";

        // The try is spent here, on completion. CmdBossBuyTry adds one back.
        DataStorage.UserBoss.Try--;
        Helper.AnaliticsEvent("progression", "bigboss", "start:" + DataStorage.UserBoss.Boss.Title + DataStorage.UserBoss.Boss.Order);
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "bigboss", 
            DataStorage.UserBoss.Boss.Title + DataStorage.UserBoss.Boss.Order, 0);

        Helper.LoadScene("arena_adv");
        return res;
    }

}
