using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Shared helpers: object cloning and lookup, number parsing and formatting, colours, the battle's
/// synchronised random numbers, scene loading, analytics and platform calls.
/// </summary>
internal static class Helper
{
    /// <summary>
    /// The scene that unloads the current one and then loads InterimGui.LoadScene.
    /// </summary>
    private const string InterimScene = "InterimGui";

    /// <summary>
    /// Layer of the battle's obstacles.
    /// </summary>
    private const int ObstacleLayer = 9;

    private static System.Random _syncRandom = new System.Random();

    #region Objects

    /// <summary>
    /// Copies sample under parent, or under the sample's own parent when parent is null, keeping
    /// its local position, rotation and scale and its active state.
    /// </summary>
    public static GameObject Clone(this GameObject sample, Transform parent = null)
    {
        var clone = UnityEngine.Object.Instantiate(sample);
        var target = parent != null ? parent : sample.transform.parent;
        if (target != null)
        {
            clone.transform.SetParent(target, false);
        }
        clone.transform.localPosition = sample.transform.localPosition;
        clone.transform.localRotation = sample.transform.localRotation;
        clone.transform.localScale = sample.transform.localScale;
        return clone;
    }

    /// <summary>
    /// Clone, returning the copy's T component.
    /// </summary>
    public static T Clone<T>(this GameObject sample, Transform parent = null) where T : Component
    {
        return Clone(sample, parent).GetComponent<T>();
    }

    /// <summary>
    /// The first object named name below go (at any depth, active or not) that has a T.
    /// </summary>
    public static T GetChild<T>(this GameObject go, string name) where T : Component
    {
        return go != null ? GetChild<T>(go.transform, name) : null;
    }

    public static T GetChild<T>(this Component parent, string name) where T : Component
    {
        if (parent == null)
        {
            return null;
        }
        var t = parent.transform;
        for (var i = 0; i < t.childCount; i++)
        {
            var child = t.GetChild(i);
            if (child.name == name)
            {
                var component = child.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            var found = GetChild<T>(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The first object named name below go, or null.
    /// </summary>
    public static GameObject GetChild(this GameObject go, string name)
    {
        var t = GetChild<Transform>(go, name);
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// A T on a root object of the active scene; with a name, only on the root of that name.
    /// </summary>
    public static T GetRootObject<T>(string name = null) where T : Component
    {
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (name != null && root.name != name)
            {
                continue;
            }
            var component = root.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// Grows pool to at least count items by cloning sample next to it (onCreate gets each new
    /// item), then shows the first count items and hides the rest. Items are never removed.
    /// </summary>
    public static void ResizePool<T>(this List<T> pool, T sample, int count, Action<T> onCreate = null)
        where T : Component
    {
        while (pool.Count < count)
        {
            var item = Clone<T>(sample.gameObject);
            item.gameObject.SetActive(true);
            pool.Add(item);
            if (onCreate != null)
            {
                onCreate(item);
            }
        }
        for (var i = 0; i < pool.Count; i++)
        {
            pool[i].gameObject.SetActive(i < count);
        }
    }

    /// <summary>
    /// Looks every material's shader up again by name, for objects loaded from asset bundles.
    /// </summary>
    public static void HackBundleMaterials(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        foreach (var r in go.GetComponentsInChildren<Renderer>(true))
        {
            foreach (var m in r.sharedMaterials)
            {
                if (m == null || m.shader == null)
                {
                    continue;
                }
                var shader = Shader.Find(m.shader.name);
                if (shader != null)
                {
                    m.shader = shader;
                }
            }
        }
    }

    /// <summary>
    /// Walks from from towards to and stops radius before the first obstacle on the way;
    /// to itself when the way is free.
    /// </summary>
    public static Vector3 FoundEmptyPlace(Vector3 from, Vector3 to, float radius)
    {
        var diff = to - from;
        var dist = diff.magnitude;
        if (dist < 0.0001f)
        {
            return to;
        }
        var dir = diff / dist;
        var free = dist;
        foreach (var hit in Physics.RaycastAll(new Ray(from, dir), dist + radius))
        {
            if (hit.collider == null || hit.collider.gameObject.layer != ObstacleLayer)
            {
                continue;
            }
            var d = (hit.point - from).magnitude - radius;
            if (d < free)
            {
                free = d;
            }
        }
        return from + dir * Math.Max(0f, free);
    }

    public static bool IsPointerOverUiObject()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    #endregion

    #region Numbers and text

    /// <summary>
    /// Rounds to the nearest whole number, halves to even (0.5 gives 0, 1.5 gives 2).
    /// </summary>
    public static int RoundToInt(this float value)
    {
        return (int)Math.Round(value);
    }

    /// <summary>
    /// Rounds up to a multiple of step: 4 with step 3 gives 6, 0 stays 0.
    /// </summary>
    public static int RoundTo(int value, int step)
    {
        if (step <= 0)
        {
            return value;
        }
        return (value + step - 1) / step * step;
    }

    public static bool IsEqual(float a, float b, float epsilon = 0.0001f)
    {
        return Math.Abs(a - b) < epsilon;
    }

    /// <summary>
    /// "+5" for 5, "-5" for -5, "0" for 0.
    /// </summary>
    public static string Signed(this int value)
    {
        return Signed((long)value);
    }

    public static string Signed(this long value)
    {
        return (value > 0 ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The first run of digits in the text as a number, without sign: "btn_tab2" gives 2, "-25"
    /// gives 25 (prices shown signed are read back as amounts), no digits give 0.
    /// </summary>
    public static int Parse(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return 0;
        }
        var start = 0;
        while (start < str.Length && !IsDigit(str[start]))
        {
            start++;
        }
        var end = start;
        while (end < str.Length && IsDigit(str[end]))
        {
            end++;
        }
        int result;
        return int.TryParse(str.Substring(start, end - start), NumberStyles.None, CultureInfo.InvariantCulture,
            out result) ? result : 0;
    }

    /// <summary>
    /// The amount in a store's price text such as "$4.99", "4,99 €" or "1 299,00 руб.": the last
    /// '.' or ',' followed by one or two digits is the decimal point, other separators group
    /// thousands. 0 when there is no number.
    /// </summary>
    public static float ParsePrice(this string price)
    {
        if (string.IsNullOrEmpty(price))
        {
            return 0;
        }
        var number = new StringBuilder();
        foreach (var c in price)
        {
            if (IsDigit(c) || c == '.' || c == ',')
            {
                number.Append(c);
            }
        }
        var text = number.ToString().Trim('.', ',');
        var sep = text.LastIndexOfAny(new[] { '.', ',' });
        var decimals = sep >= 0 ? text.Length - sep - 1 : 0;
        string whole;
        var fraction = string.Empty;
        if (sep >= 0 && decimals <= 2)
        {
            whole = text.Substring(0, sep);
            fraction = text.Substring(sep + 1);
        }
        else
        {
            whole = text;
        }
        whole = whole.Replace(".", string.Empty).Replace(",", string.Empty);
        float result;
        if (fraction.Length > 0)
        {
            whole += "." + fraction;
        }
        return float.TryParse(whole, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
            ? result
            : 0;
    }

    private static bool IsDigit(char c)
    {
        return c >= '0' && c <= '9';
    }

    /// <summary>
    /// Decodes UTF-8 text stored as Base64; text that is not Base64 is returned as it is.
    /// </summary>
    public static string ConvertBase64(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }
        catch (FormatException)
        {
            return str;
        }
    }

    public static string Vec3ToJson(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "{{\"x\":{0},\"y\":{1},\"z\":{2}}}", v.x, v.y, v.z);
    }

    /// <summary>
    /// The parent folder of path.
    /// </summary>
    public static string MoveDirectoryUp(string path)
    {
        var parent = Path.GetDirectoryName(path.TrimEnd('/', '\\'));
        return parent ?? path;
    }

    #endregion

    #region Colours

    /// <summary>
    /// 0xRRGGBB, opaque.
    /// </summary>
    public static Color ColorFromInt(int c)
    {
        return new Color(((c >> 16) & 0xFF) / 255f, ((c >> 8) & 0xFF) / 255f, (c & 0xFF) / 255f, 1f);
    }

    /// <summary>
    /// 0xRRGGBBAA.
    /// </summary>
    public static Color ColorFromInt4(uint c)
    {
        return new Color(((c >> 24) & 0xFF) / 255f, ((c >> 16) & 0xFF) / 255f, ((c >> 8) & 0xFF) / 255f,
            (c & 0xFF) / 255f);
    }

    #endregion

    #region Synchronised random

    /// <summary>
    /// Restarts the battle's random sequence, so the same seed gives the same rolls.
    /// </summary>
    public static void SetRandomize(int seed)
    {
        _syncRandom = new System.Random(seed);
    }

    /// <summary>
    /// min inclusive, max exclusive.
    /// </summary>
    public static int SyncRand(int min, int max)
    {
        return max > min ? _syncRandom.Next(min, max) : min;
    }

    public static float SyncRand(float min, float max)
    {
        return min + (float)_syncRandom.NextDouble() * (max - min);
    }

    #endregion

    #region Game and platform

    /// <summary>
    /// Opens the InterimGui scene, which frees the current one and then loads scene.
    /// </summary>
    public static void LoadScene(string scene)
    {
        InterimGui.LoadScene = scene;
        SceneManager.LoadScene(InterimScene);
    }

    /// <summary>
    /// Sends a GET to the current server (not queued); onComplete runs when the answer arrives.
    /// </summary>
    public static void DoBaseRequest(string url, Action onComplete, string postData)
    {
        Net.Request(url, answer =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, string.Empty, null, postData);
    }

    /// <summary>
    /// A GameAnalytics design event "category:name[:arg]" (empty parts left out) with value.
    /// </summary>
    public static void AnaliticsEvent(string category, string name, string arg = null, float value = 0)
    {
        var id = category + ":" + name;
        if (!string.IsNullOrEmpty(arg))
        {
            id += ":" + arg;
        }
        GameAnalytics.NewDesignEvent(id, value);
    }

    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }

    public static void Quit()
    {
        Application.Quit();
    }

    public static void SendEmail(string to, string subject, string body)
    {
        Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty) +
                            "&body=" + Uri.EscapeDataString(body ?? string.Empty));
    }

    /// <summary>
    /// Shares a screenshot with the title through the app's native helper (Android only).
    /// </summary>
    public static void ShareScreen(string title)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            new AndroidJavaClass("com.veldevia.utils.Static").CallStatic("ShareScreen", title);
        }
    }

    /// <summary>
    /// Shares the text through the app's native helper (Android only).
    /// </summary>
    public static void ShareText(string text)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            new AndroidJavaClass("com.veldevia.utils.Static").CallStatic("ShareText", text);
        }
    }

    #endregion
}
