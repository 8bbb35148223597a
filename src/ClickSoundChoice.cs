/*
 * Chooses which click sound ButtonAnims plays; ButtonAnims reads it once in Awake, and Simple is
 * the default.
 */
using UnityEngine;

internal class ClickSoundChoice : MonoBehaviour
{
    public ClickSound Click = ClickSound.Simple;
}
