/*
 * Builds JavaScript calls to the Facebook JavaScript SDK and runs them in the hosting page through
 * Application.ExternalEval. Replies come back as JSON text via SendMessage to a GameObject named
 * APIInterface, naming the method to invoke. Text from the game is passed through EscapeJs so it
 * stays inside single-quoted script literals. The access token is read from the sibling
 * APIInterface component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using JsonFx.Json;

public class FBAPI : MonoBehaviour
{
    private APIInterface mc_APIInterface;

    int countFriends;
    List<Dictionary<string, object>> listFriendsMap = new List<Dictionary<string, object>>();

    void Awake()
    {
        mc_APIInterface = GetComponent<APIInterface>();        
    }

    #region BASE METHODS API

    /* Маин метод
     * Отправка сообщения
     * @param строка к отправке (method, prms, callback)
     * Формат строки для отправки: 'users.get', { user_id: PAGEID }
     * @return None 
     */
    void sendRequest(string method, string prms, string callback)
    {
        // prms goes in unescaped, so it must already be a valid JavaScript object literal such as
        // { user_id: 1 }. The reply reaches the method named by callback.
        string evalStr = "FB.api('" + EscapeJs(method) + "', " + prms + ", function(data){GetUnity().SendMessage('APIInterface', '" + EscapeJs(callback) + "', JSON.stringify(data));});";
        Application.ExternalEval(evalStr);
    }

    #endregion

    #region FRIENDS

    public void GetAppUsers(string uid)
    {        
        // Started by name, so the string must match the coroutine's method name exactly.
        StartCoroutine("SendFQLGetAppUsers");
    }

    private IEnumerator SendFQLGetAppUsers()
    {
        // Uses whatever token APIInterface holds when the coroutine runs.
        string query = "https://graph.facebook.com/fql?q=SELECT uid FROM user WHERE uid IN(SELECT uid2 FROM friend WHERE uid1 = me()) AND is_app_user = 1&access_token=" + mc_APIInterface.AccessToken;
        WWW wwwQuery = new WWW(query);
        yield return wwwQuery;
    }

    public void ReciveUser(string data)
    {
    }

    #endregion

    #region POST

    public void wallPost(string m_message, string uid)
    {
        string arguments = "{" + "message:'" + EscapeJs(m_message) + "'," + "picture:'http://www.google.com.ua/intl/ru_ALL/images/logos/images_logo_lg.gif', " + "link:'https://www.facebook.com/appcenter/perudopiratesdices?preview=1'}";
        // Unity's SendMessage reaches every component on the target object, so Ret here answers
        // when this component shares the APIInterface object.
        string evalStr = "FB.api('me/feed','post', " + arguments + ", function(data){GetUnity().SendMessage('APIInterface', 'Ret', JSON.stringify(data));});";
        Application.ExternalEval(evalStr);
    }
    #endregion

    public void showInviteBox()
    {
        Application.ExternalEval(
            "FB.ui( {" +
            "method: 'apprequests', " +
            "message: 'CaldaDex'" +
            "}, function(data){GetUnity().SendMessage('APIInterface', 'Ret', JSON.stringify(data));});");
    }

    public void showOrderBox(string item)
    {
        Application.ExternalEval(
            "FB.ui( {" +
            "method: 'pay', action: 'buy_item', " +
            "order_info: {'item': '" + EscapeJs(item) + "'}, " +
            "dev_purchase_params: {'oscif': true} " +
            "}, function(data){GetUnity().SendMessage('APIInterface', 'Ret', JSON.stringify(data));});");
    }

    public void Ret(string data)
    {

    }

    private static string EscapeJs(string value)
    {
        if (value == null) return string.Empty;
        // Backslashes are doubled first so the backslashes added for quotes and line breaks aren't
        // doubled again. For example, it's becomes it\'s, and null becomes an empty string.
        return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }

}
