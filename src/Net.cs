using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using utils;

/// <summary>
/// HTTP transport to the game servers. The main server's base URL comes from the setting
/// GAME_SERVER_URL; the current server is the main one until SetShard names the player's shard.
/// A request URL is base + path + DeviceId ("?DeviceID=...") + the caller's query ("&amp;..."). A
/// non-null post body makes the request a POST. The callback always gets an answer object: on a
/// transport error or an unreadable answer it carries "Error" (the message) and "Errors" ([-1]).
/// </summary>
internal static class Net
{
    private const string ServerUrlSetting = "GAME_SERVER_URL";
    private const string DefaultServerUrl = "http://127.0.0.1:8085/";

    /// <summary>
    /// Error code put into "Errors" when no answer could be read.
    /// </summary>
    private const int TransportError = -1;

    /// <summary>
    /// Protocol version of this client; a login "Version" above it marks the client as old.
    /// </summary>
    public const int ServerVersion = 1;

    public static readonly bool IsProduction = false;

    /// <summary>
    /// Base of the WebGL bundles; the bundle version and name are appended.
    /// </summary>
    public static readonly string CdnUrl = "https://bundles.gamestudio.example/webgl/";

    /// <summary>
    /// Host of the request coroutines (DataLoader sets itself). When unset, a hidden object is made.
    /// </summary>
    public static MonoBehaviour MonoObject;

    private static string _deviceId;
    private static string _mainUrl;
    private static string _currentUrl;
    private static string _skey;
    private static Runner _runner;

    /// <summary>
    /// Head of every query string, "?DeviceID=&lt;id&gt;".
    /// </summary>
    public static string DeviceId
    {
        get
        {
            if (_deviceId == null)
            {
                _deviceId = "?DeviceID=" + SystemInfo.deviceUniqueIdentifier;
            }
            return _deviceId;
        }
        set { _deviceId = value; }
    }

    private static string MainUrl
    {
        get
        {
            if (_mainUrl == null)
            {
                ResetUrls();
            }
            return _mainUrl;
        }
    }

    private static string CurrentUrl
    {
        get
        {
            if (_currentUrl == null)
            {
                ResetUrls();
            }
            return _currentUrl;
        }
    }

    /// <summary>
    /// Reads the main server's URL again and makes it the current server, dropping the shard.
    /// </summary>
    public static void ResetUrls()
    {
        var url = Environment.GetEnvironmentVariable(ServerUrlSetting);
        if (string.IsNullOrEmpty(url))
        {
            url = DefaultServerUrl;
        }
        // Paths are appended without a leading slash.
        if (!url.EndsWith("/"))
        {
            url += "/";
        }
        _mainUrl = url;
        _currentUrl = url;
        _skey = null;
    }

    /// <summary>
    /// Later Request calls go to the shard (a base URL ending in "/"); an empty shard keeps the main
    /// server. The session key is sent with them as the query parameter "SKey".
    /// </summary>
    public static void SetShard(string shard, string skey)
    {
        _currentUrl = string.IsNullOrEmpty(shard) ? MainUrl : shard;
        _skey = skey;
    }

    /// <summary>
    /// Sends to the current server (the shard once set). headers go with a POST only;
    /// textPostData sends the body as plain text, jsonPostData as JSON, otherwise it is a form.
    /// </summary>
    public static void Request(string url, Action<JSONNode> onComplete, string prms = "",
        Dictionary<string, string> headers = null, string postData = null, bool textPostData = false,
        bool jsonPostData = false)
    {
        var query = prms;
        if (!string.IsNullOrEmpty(_skey))
        {
            query += "&SKey=" + Uri.EscapeDataString(_skey);
        }
        Send(CurrentUrl + url + DeviceId + query, onComplete, headers, postData, textPostData, jsonPostData);
    }

    /// <summary>
    /// Same as Request, always to the main server.
    /// </summary>
    public static void RequestToMain(string url, Action<JSONNode> onComplete, string prms = "",
        Dictionary<string, string> headers = null, string postData = null, bool textPostData = false,
        bool jsonPostData = false)
    {
        Send(MainUrl + url + DeviceId + prms, onComplete, headers, postData, textPostData, jsonPostData);
    }

    /// <summary>
    /// A GET to another shard, given by its base URL.
    /// </summary>
    public static void RequestToShard(string shard, string url, Action<JSONNode> onComplete)
    {
        Send(shard + url + DeviceId, onComplete, null, null, false, false);
    }

    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 text.
    /// </summary>
    public static string Md5Sum(string str)
    {
        using (var md5 = MD5.Create())
        {
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            var sb = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    private static void Send(string url, Action<JSONNode> onComplete, Dictionary<string, string> headers,
        string postData, bool textPostData, bool jsonPostData)
    {
        WWW www;
        if (postData == null)
        {
            Debug.Log("net: GET " + url);
            www = new WWW(url);
        }
        else
        {
            Debug.Log("net: POST " + url);
            var postHeaders = headers != null
                ? new Dictionary<string, string>(headers)
                : new Dictionary<string, string>();
            postHeaders["Content-Type"] = jsonPostData
                ? "application/json"
                : textPostData ? "text/plain; charset=utf-8" : "application/x-www-form-urlencoded";
            www = new WWW(url, Encoding.UTF8.GetBytes(postData), postHeaders);
        }
        Host.StartCoroutine(WaitAnswer(www, onComplete));
    }

    private static MonoBehaviour Host
    {
        get
        {
            if (MonoObject != null)
            {
                return MonoObject;
            }
            if (_runner == null)
            {
                var go = new GameObject("Net");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            return _runner;
        }
    }

    private static IEnumerator WaitAnswer(WWW www, Action<JSONNode> onComplete)
    {
        while (!www.isDone)
        {
            yield return null;
        }
        var answer = ReadAnswer(www);
        if (onComplete != null)
        {
            onComplete(answer);
        }
    }

    /// <summary>
    /// The parsed answer; an empty body gives an empty object. With an error, a JSON object the
    /// server sent is kept and gets "Error" and "Errors" where it has none.
    /// </summary>
    private static JSONNode ReadAnswer(WWW www)
    {
        var error = www.error;
        JSONNode answer = null;
        try
        {
            answer = JSON.Parse(www.text);
        }
        catch (Exception e)
        {
            if (string.IsNullOrEmpty(error))
            {
                error = "bad answer from " + www.url + ": " + e.Message;
            }
        }
        if (string.IsNullOrEmpty(error))
        {
            return answer ?? new JSONClass();
        }

        Debug.Log("net: error " + error + " (" + www.url + ")");
        var errorAnswer = answer as JSONClass ?? new JSONClass();
        if (string.IsNullOrEmpty(errorAnswer.GetKey("Error")))
        {
            errorAnswer.Add("Error", error);
        }
        if (errorAnswer["Errors"] == null)
        {
            var errors = new JSONArray();
            errors.Add(TransportError);
            errorAnswer.Add("Errors", errors);
        }
        return errorAnswer;
    }

    /// <summary>
    /// Coroutine host used while no MonoObject is set.
    /// </summary>
    private class Runner : MonoBehaviour
    {
    }
}
