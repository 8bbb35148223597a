using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Switch menu and panels in unit screen
/// </summary>
public class SwitchPanels : MonoBehaviour
{
    public GameObject Menu;
    public GameObject Panel;

    void Awake()
    {
        Toggle toggle = GetComponent<Toggle>();
        // The toggle state drives both objects: on shows the menu, off shows the panel.
        toggle.onValueChanged.AddListener(OnToggleClick);
    }


    public void OnToggleClick(bool isActive)
    {
        // Exactly one of the two is visible at any time after a click.
        Menu.SetActive(isActive);
        Panel.SetActive(!isActive);
    }
}
