/*
 * Fills one arena slot from a JSON player record. Awake looks up the child images and texts once.
 * Setup then either shows the captain unit's portrait and level with the player's nick and clan,
 * or resets the slot to an empty portrait with an optional lock. The stored user ID is nonzero
 * only for a filled slot, and OnClick returns at once when it is zero.
 */
using utils;
using UnityEngine;
using UnityEngine.UI;

class ArenaCapItem : MonoBehaviour
{
    Image _icon;
    Image _clan;
    Image _lock;
    Image _shadow;
    Text _level;
    Text _nick;
    Text _clanName;

    int _user;

    public JSONNode Hero { get; private set; }
	
	void Awake()
	{
        // Awake returns early once _icon is set, so the child lookups run only once.
        if (_icon != null) return;

        _icon = Helper.GetChild<Image>(gameObject, "ico");
        _clan = Helper.GetChild<Image>(gameObject, "clan");

        _lock = Helper.GetChild<Image>(gameObject, "lock");
        _shadow = Helper.GetChild<Image>(gameObject, "shadow");

        _level = Helper.GetChild<Text>(gameObject, "txt_lvl");
        _nick = Helper.GetChild<Text>(gameObject, "txt_name");
        _clanName = Helper.GetChild<Text>(gameObject, "txt_name_clan");
	}

    public void OnClick()
    {
        if (_user == 0) return;
    }

    public void Setup(JSONNode data, bool locked)
    {
        Hero = data;

        var Captain = 0;
        if (data != null) _lock.enabled = false;
        if (data != null) Captain = data.GetInt("Captain");

        if (Captain > 0)
        {
            // The portrait and level come from the unit model found by the Captain ID, while the
            // nick and clan come from the record itself.
            var hero = DataStorage.Units[data.GetInt("Captain")];

            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + hero.Prefub);
            _nick.text = data.GetKey("Name");
            _clanName.text = data.GetKey("Clan");
            // The clan icon is shown only when the record's clan name is non-empty.
            _clan.gameObject.SetActive(!string.IsNullOrEmpty(_clanName.text));
            _shadow.gameObject.SetActive(true);
            _level.text = hero.Level.ToString();
            _user = data.GetInt("ID");
        }
        else
        {
            // This path also runs for a record whose Captain is 0, so the lock state there follows
            // the locked flag.
            _lock.enabled = locked;

            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
            _user = 0;
            _level.text = "";
            _nick.text = "";
            _clan.gameObject.SetActive(false);
            _shadow.gameObject.SetActive(false);
        }
    }
}
