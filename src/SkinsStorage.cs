/*
 * Holds an inspector-assigned array of skin materials and has no logic.
 */
using UnityEngine;

internal class SkinsStorage : MonoBehaviour {
    public Material[] Skins;
}
