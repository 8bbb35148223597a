/*
 * Returns localized text by key. On first use it loads the "lang" resource and picks the language
 * set in Options. Unknown keys return themselves.
 */
using UnityEngine;
using utils;

public static class Lang
{
    public static string Get(string key)
    {
        if (DataStorage.Localization == null)
        {
            DataStorage.AllLangs = JSONNode.Parse(Resources.Load<TextAsset>("lang").text);
            DataStorage.SwitchLang(Options.Instance.Lang);
        }

        if (DataStorage.Localization == null || string.IsNullOrEmpty(key))
            return string.Empty;

        return DataStorage.Localization.GetKey(key, key);
    }
}
