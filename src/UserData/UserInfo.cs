/*
 * Holds the signed-in user's account info, refreshed in place from a server JSON node by Update.
 * It is marked Serializable, so its public fields can be serialised with the object.
 */
using System;
using utils;

namespace UserData
{
	[Serializable]
	public class UserInfo
	{
		public long ID;
		public int ServerVersion;
		public int StaticVersion;
		public string Name;
		public int GiftTimer;
		public int RewardsCount;
		public bool NewUser;
		public int NameChanged;
		public string Shard;
		public string Skey;
		
		public void Update(JSONNode data)
		{
			ID = data.GetLong("ID", 0);
			// Read from the key "Version", not "ServerVersion".
			ServerVersion = data.GetInt("Version", 0);
			StaticVersion = data.GetInt("StaticVersion", 0);
			Name = data.GetKey("Name", string.Empty);		
			// Five is added to the received value. A server value of 60 is stored as 65, and an
			// absent key gives 5.
			GiftTimer = data.GetInt("GiftTimer", 0) + 5;
			RewardsCount = data.GetInt("RewardsCount", 0);
			NewUser = data.GetBool("NewUser", false);
			NameChanged = data.GetInt("NameChanged", 0);
			Shard = data.GetKey("Shard", string.Empty);
			// Read from the key "SKey", with a capital K.
			Skey = data.GetKey("SKey", string.Empty);
		}
	}
}
