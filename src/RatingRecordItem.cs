/*
 * Plain data for one row of a rating table, filled from a JSON node.
 */
using UnityEngine;
using UnityEngine.UI;

internal class RatingRecordItem
{
    public int User;
    public int Changes;
    public string Nick;
    public string Clan;
    public int Wins;
    public int Siege;
    public int Rating;
    public int Level;
    public int Division;

    /// <summary>
    /// Missing keys fall back to defaults: 0 for numbers, an empty string for names and 1 for
    /// Level; the Change and Name keys fill Changes and Nick.
    /// </summary>
    public void Setup(utils.JSONNode data)
    {
        User = data.GetInt("User", 0);
        Changes = data.GetInt("Change", 0);

        Nick = data.GetKey("Name", string.Empty);
        Clan = data.GetKey("Clan", string.Empty);

        Wins = data.GetInt("Wins", 0);
        Siege = data.GetInt("Siege", 0);
        Rating = data.GetInt("Rating", 0);
        Level = data.GetInt("Level", 1);
        Division = data.GetInt("Division", 0);
    }
}
