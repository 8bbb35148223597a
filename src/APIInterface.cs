/*
 * Routes game requests to one of three social-network components that sit on the same GameObject.
 * Awake caches those components and registers the static instance. Start then makes VK the default
 * network, and the page can later change that through InitCallback. The dictionary-taking methods
 * read fixed keys from queryData, cast them, and forward them to the matching component's call.
 * Some of these methods check for their keys first; the others rely on every key being present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using JsonFx.Json;

public class APIInterface : MonoBehaviour
{
    /// <summary>
    /// Chosen network. Start sets it to VK, and InitCallback may change it afterwards.
    /// </summary>
    public SocialNet SocialNet;
    
    private VKAPI_Social mc_VKAPI;
    private FBAPI mc_FBAPI;
    private OKAPI mc_OKAPI;
	
	/// <summary>
	/// Set only by an Awake that passes the DataLoader check; until then GetInstance returns null.
	/// </summary>
	private static APIInterface instance;

    public string AccessToken = string.Empty;
    
    [HideInInspector]
    public string soc_name = string.Empty;
    [HideInInspector]
    public string uid = string.Empty;

	public static APIInterface GetInstance(){ return instance;}
    
	private void Awake ()
    {
        // When DataLoader reports loaded, this component neither registers as instance nor fetches
        // the three network components, so their fields stay null.
        if (DataLoader.IsLoaded)
        {
            return;
        }

		instance=this;
		mc_VKAPI = GetComponent<VKAPI_Social>();
        mc_FBAPI = GetComponent<FBAPI>();
        mc_OKAPI = GetComponent < OKAPI >();
	}
	
	private void Start()
	{
		// Start runs after Awake, so VK is the network until InitCallback picks another.
		SocialNet=global::SocialNet.VK;			
	}

    public void SetServerUrl(string servUrl)
    {

    }


    private IEnumerator WaitForDataLoader(string str)
    {
        // Polls every 0.1 s until a DataLoader instance exists, then hands it the string once.
        while (DataLoader.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        DataLoader.Instance.LoadWebPlayer(str);

    }


    public void InitCallback(string tpApi)
    {
        // Unrecognised codes leave SocialNet unchanged. User info is always requested from the VK
        // component, whatever network was chosen.
        if (tpApi == "VK") SocialNet = global::SocialNet.VK;
        if (tpApi == "OK") SocialNet = global::SocialNet.OK;
        if (tpApi == "FB") SocialNet = global::SocialNet.FB;
        mc_VKAPI.getUserInfo();
    }

    public void InitAccessToken(string token)
    {
        AccessToken = token;
    }
        
    public void VK_ShowInviteBox()
    {
        mc_VKAPI.showInviteBox();
    }

    private void VK_SocQuest_Check(Dictionary<string, object> queryData)
    {
        // The key must exist and hold a string, or the indexer throws KeyNotFoundException or the
        // cast throws InvalidCastException.
        mc_VKAPI.SocQuest_Check((string)queryData["userVkId"]);
    }

    public void VK_ShowOrderBox(Dictionary<string, object> queryData)
    {
        mc_VKAPI.ShowOrderBox((string)queryData["id"]);
    }

    private void VK_GetUsers(Dictionary<string, object> queryData)
    { 
    }

    private void VK_GetUserInfo(Dictionary<string, object> queryData)
    {
        mc_VKAPI.getUserInfo();
    }

    public void VK_WallPost(Dictionary<string, object> queryData)
    {
        // Both keys are checked first; if either is missing, nothing is posted and no error is
        // raised.
        if(queryData.ContainsKey("text") && queryData.ContainsKey("photo_name"))
        {
            mc_VKAPI.wallPost((string)queryData["text"], (string)queryData["photo_name"]);
        }
    }

    public void GetUsersInfo(string uids)
    {
        mc_VKAPI.UsersGet(uids);
    }

    public void GetAppUsers()
    {
        mc_VKAPI.getAppUsers();
    }

    private void VK_SocQuest_WallPost(Dictionary<string, object> queryData)
    {
        if (queryData.ContainsKey("id") && queryData.ContainsKey("text"))
        {
            mc_VKAPI.SocQuest_wallPost((string)queryData["text"], (string)queryData["id"]);
        }
    }

    private void FB_GetAppUsers(Dictionary<string, object> queryData)
    {
    }

    private void FB_WallPost(Dictionary<string, object> queryData)
    {
        if (queryData.ContainsKey("id") && queryData.ContainsKey("text"))
        {
            mc_FBAPI.wallPost((string)queryData["text"], (string)queryData["id"]);
        }
    }

    private void FB_ShowInviteBox(Dictionary<string, object> queryData)
    {
        mc_FBAPI.showInviteBox();
    }

    private void FB_ShowOrderBox(Dictionary<string, object> queryData)
    {
        mc_FBAPI.showOrderBox((string)queryData["id"]);
    }
    

    private void OK_GetAppUsers(Dictionary<string, object> queryData)
    {
    }

    private void OK_ShowInviteBox(Dictionary<string, object> queryData)
    {
        mc_OKAPI.showInviteBox();
    }

    private void OK_WallPost(Dictionary<string, object> queryData)
    {
        if (queryData.ContainsKey("id") && queryData.ContainsKey("text"))
        {
            mc_OKAPI.wallPost((string)queryData["text"], (string)queryData["id"]);
        }
    }

    private void OK_ShowOrderBox(Dictionary<string, object> queryData)
    {
        // price and value must be boxed int values, since unboxing any other numeric type to int
        // throws InvalidCastException.
        mc_OKAPI.showOrderBox((string)queryData["id"], (int)queryData["price"], (int)queryData["value"]);
    }

}
