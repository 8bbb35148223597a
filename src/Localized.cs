/*
 * Sets the sibling Text to the translation of LangKey and sets it again whenever
 * DataStorage.CurLang differs from the last language applied. Because _curLang starts at -1, the
 * call from Awake always does the first lookup.
 */
using UnityEngine;
using UnityEngine.UI;

internal class Localized : MonoBehaviour
{
    public string LangKey;

    private int _curLang = -1;

    private void Awake()
    {
        Update();
    }

    private void Update()
    {
        if(DataStorage.CurLang != _curLang)
        {
            _curLang = DataStorage.CurLang;
            Text text = GetComponent<Text>();
            text.text = Lang.Get(LangKey);
        }
    }
}
