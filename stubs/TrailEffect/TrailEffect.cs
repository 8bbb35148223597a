// Stand-in for an outside trail-effect script (TrailEffect): src only reads its trail object; nothing is drawn.
using UnityEngine;

public class TrailEffect : MonoBehaviour
{
    public GameObject trailObj;
}
