// получение списка друзей
using System;
using utils;

internal class CmdFriendsGet : MainNetCommand
{
    private readonly Action _onCollectFinish;

    public CmdFriendsGet(Action onCollectFinish)
    {
        _onCollectFinish = onCollectFinish;
    }

    public override string GetUrl()
    {
        return "friends";
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        var friends = answer.GetArray("Friends");
        for (int i = 0; i < friends.Count; i++)
        {
            var jf = friends[i];
            // The object from Get is updated from the entry and added only when it is absent, so
            // friends missing from the answer stay in the list.
            var friend = UserData.UserFriend.Get(jf.GetInt("User"), jf.GetInt("Friend"));
            friend.Update(jf);
            // если его нет, то добавляем!
            if (DataStorage.UserFriends.IndexOf(friend) == -1)
                DataStorage.UserFriends.Add(friend);
        }
        // The callback is called without a null check, so the constructor needs a non-null one; it
        // runs before base.OnComplete.
        _onCollectFinish();
        return base.OnComplete(answer, errors);
    }
}
