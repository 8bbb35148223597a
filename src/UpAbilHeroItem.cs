/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

internal class UpAbilHeroItem : MonoBehaviour
{

}
