/*
 * Drives the page's FAPI client through Application.ExternalEval, with replies sent back by method
 * name via SendMessage to the APIInterface object. Posting happens in two steps: wallPost stores
 * the message and calls the page, then sigGenerateCallback pairs that stored message with a
 * signature to show a confirmation. Fetching app users chains from GetAppUsers into
 * OK_GetAppUsersCallback and then UsersGet. Payment titles are composed from the amount and a
 * label chosen by a letter in the request text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System;
using JsonFx.Json;

public class OKAPI : MonoBehaviour
{
    private APIInterface mc_APIInterface;

    private string userID = string.Empty;
    /// <summary>
    /// Read later by sigGenerateCallback, so a post must start before its signature arrives.
    /// </summary>
    private string wallPostMessage = string.Empty;

    /// <summary>
    /// Caches the sibling APIInterface and initializes the page's FAPI client once per wake-up.
    /// </summary>
    void Awake()
    {
        mc_APIInterface = GetComponent<APIInterface>();

        /*
         * Инициализация OK API 
         */ 
        Application.ExternalEval(
                    "FAPI.Client.initialize();"
                    );
    }

    public void GetAppUsers(string uid)
    {
        string evalStr = "FAPI.Client.call({\"method\":\"friends.getAppUsers\"},  function(status, data, error){GetUnity().SendMessage('APIInterface', 'OK_GetAppUsersCallback', JSON.stringify(data));});";

        Application.ExternalEval(evalStr);
    }

    public void OK_GetAppUsersCallback(string data)
    {
        // Passes an empty id list whatever data holds, so UsersGet answers locally with "empty"
        // without calling the page.
        string listId = string.Empty;
        UsersGet(listId);
    }

    private void UsersGet(string listId)
    {
        // A non-empty id list goes into a users.getInfo call. An empty one skips the page and
        // reports the literal "empty".
        if (listId != string.Empty)
        {
            string evalStr = "FAPI.Client.call({\"method\":\"users.getInfo\", \"uids\": \"" + listId + "\", \"fields\":\"uid,first_name,last_name,pic_2\"},  function(status, data, error){GetUnity().SendMessage('APIInterface', 'OK_UsersGetCallback', JSON.stringify(data));});";

            Application.ExternalEval(evalStr);
        }
        else
        {
            OK_UsersGetCallback("empty");
        }
    }

    private void OK_UsersGetCallback(string data)
    {
    }

    public void showInviteBox()
    {
        Application.ExternalEval(
            "FAPI.UI.showInvite('Приходи в таверну, поиграем!', 'customAttr=customValue');");
    }
    #region POST

    public void wallPost(string m_message, string uid)
    {
        userID = uid;
        wallPostMessage = m_message;

        // Only the message reaches streamPublish. The signature later handed to
        // sigGenerateCallback is paired with the message stored above.
        Application.ExternalEval(
            "streamPublish('" + EscapeJs(m_message) + "');");
    }

    public void sigGenerateCallback(string sig){
        Application.ExternalEval("FAPI.UI.showConfirmation('stream.publish', '" + EscapeJs(wallPostMessage) + "', '" + EscapeJs(sig) + "')");
    }

    void API_callback(string data)
    {
    }

    #endregion

    public void showOrderBox(string requestText, int price, int val)
    {
        string type = string.Empty;

        // 'g' is tested first, so text containing both letters gets the first label, and text with
        // neither leaves the label empty. For example, "v100" with val 100 and price 5 gives a
        // title of 100 followed by the second label, at price 5.
        if (requestText.Contains("g"))
        {
            type = "золота";
        }
        else if(requestText.Contains("v"))
        {
            type = "меток";
        }

        Application.ExternalEval(
            "FAPI.UI.showPayment('" + val + " " + type + "', 'Product Desctiption', '" + EscapeJs(requestText) + "', " + price + ", null, null, 'ok', 'true');");
    }

    public void onOrderSuccess()
    {

    }

    string generateSig(string m_message, string uid)
    {
        // Fields are joined in the fixed order message, method, uid with no separators, and the
        // key text follows before hashing.
        string a = "message=" + m_message + "method=stream.publishuid=" + uid + "YOUR_APP_SECRET_KEY";
        return GetMd5Hash(a).ToLower();
    }

    string GetMd5Hash(string input)
    {
        MD5 md5Hash = MD5.Create();

        // Convert the input string to a byte array and compute the hash. 
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        var sBuilder = string.Empty;

        // Loop through each byte of the hashed data  
        // and format each one as a hexadecimal string. 
        for (int i = 0; i < data.Length; i++)
        {
            // Each of the 16 MD5 bytes becomes two lowercase hex digits, giving 32 characters;
            // byte 10, for example, gives 0a.
            sBuilder += data[i].ToString("x2");
        }

        // Return the hexadecimal string. 
        return sBuilder;
    }

    private static string EscapeJs(string value)
    {
        if (value == null) return string.Empty;
        return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }
}
