/*
 * Connects the game to the VK JavaScript API in the hosting web page. Requests go out as
 * JavaScript strings through Application.ExternalEval, and replies come back as JSON text passed
 * by SendMessage to the callback method whose name the request carried. Friend lookup chains from
 * app users to per-user profiles, which are cached in a static dictionary keyed by uid, and
 * avatars are fetched by coroutine. A purchase stores its SKU in ShowOrderBox, and onOrderSuccess
 * later grants the matching bank product. When _isLocal is set, canned JSON replaces several page
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.Events;
using utils;

public class VKAPI_Social : MonoBehaviour {
	/// <summary>
	/// When true, getAppUsers and UsersGet feed canned JSON to their callbacks, SendRequest sends
	/// nothing, and Init points APIInterface at a fixed server.
	/// </summary>
	private bool _isLocal;
	/// <summary>
	/// Static, so every instance shares the same cache and it outlives scene changes; only
	/// UsersGetInfoCallback adds entries.
	/// </summary>
	private static readonly Dictionary<string, SocialUserData> _users = new Dictionary<string, SocialUserData>();

	private APIInterface mc_apiInterface;

	// Покупка
	private string 	_sku							= string.Empty;

	#region Start
	private void Awake()
	{
		// Once DataLoader reports loaded, the component lookup and Init are skipped, so
		// mc_apiInterface stays unset for this instance.
		if (DataLoader.IsLoaded)
			return;

		mc_apiInterface								= GetComponent<APIInterface>();
		Init();
	}
	private void Start() {}

	public void Init()
	{
		if(_isLocal)
			APIInterface.GetInstance().SetServerUrl("http://webgl.game-server.example/,YOUR_SERVER_KEY");
	}

	public void onOrderSuccess()
	{
		Debug.Log("onOrderSuccess for:" + _sku);

		// _sku is the value ShowOrderBox stored. An unknown SKU grants nothing, and _sku is still
		// cleared below.
		var product = DataStorage.Bank.FirstOrDefault(x => x.SKU == _sku);
		if(product != null)
		{
			if (product.Action > 0)
			{
				Debug.Log("product.Action:" + product.Action);
				var action = DataStorage.Actions[product.Action];
				foreach (var boughtReward in action.Rewards)
				{
					// Potions are granted with one call per unit, Count times. Every other type is
					// granted once with its Value, so its Count is not used.
					switch (boughtReward.Type)
					{
					case RewardType.Potion:
						for (int i = 0; i < boughtReward.Count; i++)							
							DataStorage.GainReward(boughtReward.Type, boughtReward.Value, "buy_action", "bank");
						break;
					default:
						DataStorage.GainReward(boughtReward.Type, boughtReward.Value, "buy_action", "bank");
						break;
					}
				}
				
				DataStorage.UserAction.Model = null;
				// When unequipped items outnumber the Inventory value in UserRes, inventory and
				// mail are re-synced between a GUI lock and unlock.
				if (DataStorage.CountUnequipedItems() > DataStorage.UserRes.Inventory)
				{					
					new CmdGuiLocker(needLock: true).DoIt();
					new CmdRequestUser(UserSync.Inventory).DoIt();
					new CmdRequestUser(UserSync.Mail).DoIt();
					new CmdGuiLocker(needLock: false).DoIt();
				}
				ScreenManager.Instance.GetCurScreen().OnShow();
			}
			else if (product.Chest > 0)
			{
				Debug.Log("product.Chest:" + product.Chest);

				new CmdGuiLocker(needLock: true).DoIt();
				new CmdRequestUser(UserSync.Chest).DoIt();								
				// The unlock callback steps back one screen unless the current screen is named
				// island.
				new CmdGuiLocker(needLock: false, cb: delegate
				{
					if (ScreenManager.Instance.GetCurScreen().name != "island")
					{
						ScreenManager.Instance.MoveScreenBack();
					}
				}).DoIt();
			}
			else
			{
				Debug.Log("product.Real:" + (product.Real + product.Bonus));

				// Example: Real 100 with Bonus 20 grants 120 Real.
				DataStorage.GainReward(RewardType.Real, product.Real + product.Bonus, "real_buying", "bank");
			}

		}
		// Cleared on every path, so a repeated success call without a new ShowOrderBox matches no
		// product unless a product has an empty SKU.
		_sku = string.Empty;
	}
	#endregion

	

	public void Test()
	{
	}

	#region NET
	private void SendRequest(string method, string prms, string callback)
	{
		if (!_isLocal)
		{
			// prms is inserted as written, as a JavaScript object literal. The reply is
			// JSON.stringify'd and sent to the object named NetworkANDDataObject, calling the
			// method named by callback.
			string command = "VK.api('" + method + "', " + prms + ", function(data){SendMessage('NetworkANDDataObject', '" + callback + "', JSON.stringify(data));});";
			
			Application.ExternalEval(command);
		}
	}

	private static string EscapeJs(string value)
	{
		if (string.IsNullOrEmpty(value))
			return value;

		// Backslashes are doubled first, so the backslashes added later for quotes and line breaks
		// are not doubled again; for example, it's becomes it\'s. Null or empty input is returned
		// unchanged.
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
	}
	#endregion

	#region Buy
	public void ShowOrderBox(string requestText)
	{
		// Leaves full screen before the VK dialog opens, as showInviteBox also does.
		DataLoader.Instance.SetFullScreen("0");
		_sku = requestText;
		Application.ExternalEval("VK.callMethod(\"showOrderBox\",{type:'item',item:'" + EscapeJs(requestText) + "'});");
		Debug.Log("showOrderBox for:" + _sku);
	}

	private void showOrderBoxCallback()
	{
	}
	#endregion

	#region Share
	public void showInviteBox()
	{

		DataLoader.Instance.SetFullScreen("0");
		Application.ExternalEval("VK.callMethod(\"showInviteBox\");");
	}
	#endregion

	#region Friends
	public void getAppUsers()
	{
		if (_isLocal)
			getAppUsersCallback("{\"response\":[1000002,1000003]}");
		else
			SendRequest("friends.getAppUsers", "{https:1}", "getAppUsersCallback");
	}
	public void getUserInfo()
	{
		print("users.get");
		SendRequest("users.get", "{https:1}", "getUserInfoCallback");
	}

	public void getFriends()
	{
		SendRequest("friends.get", "{https:1}", "getFriendsCallback");
	}

	public void getUserInfoCallback(string _data)
	{
		var _node = JSON.Parse(_data);
		var _array = _node.GetArray("response");
		// Only a reply holding exactly one user is used. The name is first and last joined by a
		// space, so a missing last name gives "A ".
		if (_array.Count == 1)
		{
			var _name = _array[0].GetKey("first_name", string.Empty);
			var _seconName = _array[0].GetKey("last_name", string.Empty);
			mc_apiInterface.soc_name = _name + " " + _seconName;
			mc_apiInterface.uid = _array[0].GetKey("uid", string.Empty);
		}
	}

	public void getFriendsCallback(string data)
	{
		print(data);
	}

	public void getUsersCallback(string data)
	{
		print(data);
	}

	public void getAppUsersCallback(string data)
	{
		print(data);
		// The raw VK reply goes to the main server under friends/vk before it is parsed here; that
		// request's reply handler does nothing.
		Net.RequestToMain("friends/vk", 
			node => {}, string.Empty, null, data, false, true);

		string listId = string.Empty;
		var _node = JSON.Parse(data);
		var _array = _node.GetArray("response");

		// Joins ids with commas: [1000002,1000003] gives 1000002,1000003. An empty list skips
		// UsersGet.
		for (int i = 0; i < _array.Count; i++)
		{
			if (listId.Length > 0)
				listId += ',';

			listId += _array[i].Value;
		}

		if(!string.IsNullOrEmpty(listId))
			UsersGet(listId);
	}

	private void UsersGet2(string listId)
	{
		if (listId != string.Empty) {
			SendRequest("users.get", "{uids:\"" + listId + "\",fields:\"photo\"}", "UsersGetCallback2");
		}
		else
		{
		}
	}
	public void UsersGet(string listId)
	{                  
		print("UsersGet list id = " + listId);
		if (_isLocal)
		{
			UsersGetInfoCallback("{\"response\":[{\"uid\":1000001,\"first_name\":\"Иван\",\"last_name\":\"Петров\",\"photo_200\":\"http://photos.example/avatar1.jpg\"},{\"uid\":1000002,\"first_name\":\"Пётр\",\"last_name\":\"Сидоров\"},{\"uid\":1000003,\"first_name\":\"Сергей\",\"last_name\":\"Кузнецов\",\"photo_200\":\"http://photos.example/avatar3.jpg\"}]}");
		}
		else if (listId != string.Empty)
		{
			// Requests photo_200, the field that UsersGetInfoCallback reads for avatars.
			SendRequest("users.get", "{uids:\"" + listId + "\",fields:\"photo_200\",https:1}", "UsersGetInfoCallback");
		}
		else
		{
			UsersGetInfoCallback(string.Empty);
		}
	}

	private void UsersGetCallback2(string data)
	{
		
	}

	private void UsersGetInfoCallback(string data)
	{
		print("UsersGetInfoCallback data=" + data);
		if (!string.IsNullOrEmpty(data))
		{
			var _node = JSON.Parse(data);
			var _array = _node.GetArray("response");

			for (int i = 0; i < _array.Count; i++)
			{
				var _uid = _array[i].GetKey("uid", string.Empty);
				// Cached uids are skipped, so a repeated list neither overwrites profiles nor
				// restarts avatar downloads.
				if (_users.ContainsKey(_uid))
					continue;

				var soc = new SocialUserData { Uid = _uid };
				soc.FirstName = _array[i].GetKey("first_name", string.Empty);
				soc.LastName = _array[i].GetKey("last_name", string.Empty);
				soc.Photo = _array[i].GetKey("photo_200", string.Empty);
				// Photo URLs are switched to https before the download starts.
				soc.Photo = soc.Photo.Replace ("http://", "https://");

				_users.Add(_uid, soc);

				print("donload photo:" + soc.Photo);
				StartCoroutine(LoadPhotoFriends(_uid, soc.Photo));

			}

		}

	}
	public static SocialUserData GetUser(string uid)
	{
		if (_users.ContainsKey(uid))
		{
			return _users[uid];
		}

		return null;
	}

	IEnumerator<WWW> LoadPhotoFriends(string uid, string url)
	{
		var www = new WWW(url);
		yield return www;

		// Avatar is set only when the download has no error and yields a texture. The uid entry
		// exists because it is added before this coroutine starts.
		if (www.error == null && www.texture != null) 
		{
			var tex = www.texture;
			// The sprite covers the whole texture, with its pivot at the bottom-left corner and
			// 100 pixels per unit.
			_users[uid].Avatar = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0f, 0f), 100f);
		}
	}
	private string GetIdFriends()
	{
		string idFriendsList = string.Empty;

		if (idFriendsList.Length > 0)
		{
			idFriendsList = idFriendsList.Remove(idFriendsList.Length - 1);
		}
		else
			idFriendsList = string.Empty;

		return idFriendsList;
	}
	#endregion

	#region Wall
	public void wallPost(string m_message, string typeImage)
	{
		// typeImage goes in unescaped, ahead of the app link, in the comma-separated attachments
		// value.
		SendRequest("wall.post", "{message:\"" + EscapeJs(m_message) + "\",attachments:\"" + typeImage + ",https://vk.com/appYOUR_APP_ID\" }", "wallPostCallback");
	}

	private void wallPostCallback(object data){}

	#endregion

	#region SocQuest
	public void SocQuest_wallPost(string m_message, string uid)
	{
		SendRequest("wall.post", "{message:\"" + EscapeJs(m_message) + "\",attachments:\"photo-YOUR_GROUP_ID_YOUR_PHOTO_ID,http://vk.com/appYOUR_SOCQUEST_APP_ID_" + EscapeJs(uid) + "\"}", "wallPostCallbackSocQuest");
	}

	private void wallPostCallbackSocQuest(object resultVK) {
	}

	public void SocQuest_Check(string vkId) 
	{
		// vkId is inserted unquoted, so it must be numeric text. The replies to both requests go
		// to callbacks that ignore them.
		SendRequest("groups.isMember", "{group_id:\"YOUR_GROUP_ID\",user_id:" + vkId + ",extended:0}", "groupsIsMember_Callback");
		SendRequest("account.setNameInMenu", "{name:\"Перудо\"}", "accountLeftMenu_Callback");
	}

	private void groupsIsMember_Callback(object resultVK) {
	}

	private void accountLeftMenu_Callback(object resultVK) {
	}

	public void SocQuest_AddBookmark() {
		Application.ExternalEval("VK.callMethod(\"showSettingsBox\",256);");
		// The coroutine is started by method name, so renaming Check_AddBM breaks this call only
		// at run time.
		StartCoroutine("Check_AddBM");
	}

	private IEnumerator Check_AddBM() {
		yield return new WaitForSeconds(1);
	}


	#endregion

}
