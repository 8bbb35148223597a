/*
 * Fills one row of a rating table from a RatingRecordItem: place, nick, PvP wins and rating. Level
 * and league icon are added when the row has a level text.
 */
using UnityEngine;
using UnityEngine.UI;

class RatingPlayerItem : ExtMonoBeh
{
	Text _place;
	Text _nick;
	Text _pvpWins;
	Text _rating;
	Text _level;
	Image _league;
	Image _playerBkg;

	void Awake()
	{
		// Lookups are skipped when the fields are already set.
		if (_place != null)
			return;

		_place = Helper.GetChild<Text>(gameObject, "txt_num");
		_nick = Helper.GetChild<Text>(gameObject, "txt_name");
		_pvpWins = Helper.GetChild<Text>(gameObject, "txt_win_battle");
		_rating = Helper.GetChild<Text>(gameObject, "txt_rating");
		_level = Helper.GetChild<Text>(gameObject, "txt_number");
		_league = Helper.GetChild<Image>(gameObject, "ico_league");
		_playerBkg = GetChild<Image>("bkg_player");
	}

	public void Setup(RatingRecordItem data, int place)
	{
		_place.text = place.ToString();
		_nick.text = data.Nick;
		_pvpWins.text = data.Wins.ToString();
		_rating.text = data.Rating.ToString();
		if (_level != null)
		{
			_level.text = data.Level.ToString();

			// The league icon is set only on rows that have a level text, and the division is
			// found by the record's Division key.
			var division = DataStorage.Divisions[data.Division];
			_league.sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
		}

		// The background is enabled only on the row whose user matches the current user's ID.
		_playerBkg.enabled = (data.User == DataStorage.UserInfo.ID);
	}
}
