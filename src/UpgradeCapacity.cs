/*
 * Capacity panel whose Start sets only the title from the localized "CapacityTitleText"; the three
 * capacity texts are not written here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCapacity : MonoBehaviour
{
    public Text TitleText;
    public Text GoldCapacity;
    public Text StoneCapacity;
    public Text WoodCapacity;


    void Start()
    {

        TitleText.text = Lang.Get("CapacityTitleText");
    }

    void Update()
    {
    }
}
