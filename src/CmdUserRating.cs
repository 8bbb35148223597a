/*
 * Each entry of the answer's UserRatings array is parsed into its own object, in array order; the
 * callback runs once the whole list is built and before the base completion, whose result is
 * returned.
 */
using System;
using System.Collections.Generic;
using utils;

/// <summary>
/// Fetches the ratings shown beside the friends and replaces the stored list with them.
/// </summary>
internal class CmdUserRating : MainNetCommand
{
    private readonly Action _onLoaded;

    public CmdUserRating(Action onLoaded)
    {
        _onLoaded = onLoaded;
    }

    public override string GetUrl()
    {
        return "friends/ratings";
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        // A new list is assigned, so anything still holding the previous list keeps its old
        // entries.
        DataStorage.UserRatings = new List<UserData.UserRatings>();
        var ratings = answer.GetArray("UserRatings");
        for (int i = 0; i < ratings.Count; i++)
        {
            var rating = new UserData.UserRatings();
            rating.Update(ratings[i]);
            DataStorage.UserRatings.Add(rating);
        }
        if (_onLoaded != null)
            _onLoaded();
        return base.OnComplete(answer, errors);
    }
}
