/*
 * Energy display built in Awake from the "energy_panel" screen resource. Once data has loaded,
 * Update redraws the value text, the slider and the refill countdown each frame. Clicking while
 * energy is below the cap opens the "not_enought_energy" screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserData;

internal class EnergyPanel : ExtMonoBeh
{
    private Slider _energy;
    private Text _energyVal;
    private Text _energyTimer;
    private Image _timer;

    private void Awake()
    {
        OnLoaded(ResourcesStorage.GetScreen("energy_panel"));
    }

    private void OnLoaded(GameObject obj)
    {
        //show panel
        Visible = true;

        //energy
        var go = Helper.Clone(obj, transform);
        _energyVal = GetChild<Text>("txt_energy");
        _energyTimer = GetChild<Text>("txt_time_energy");
        _timer = GetChild<Image>("timer");
        // The Slider sits on the cloned root, while the Button that reacts to clicks is on this
        // object.
        _energy = go.GetComponent<Slider>();

        //Click me
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (_energy.value < _energy.maxValue)
            ScreenManager.Instance.SwitchScreen("not_enought_energy");
    }

    private void Update()
    {
        if (!DataLoader.IsLoaded)
            return;
        var val = DataStorage.UserRes.GetEnergy();
        var max = DataStorage.UserProgress.GetEnergyCap();
        _energyVal.text = val + "/" + max;

        _energy.maxValue = max;
        _energy.value = val;
        _timer.gameObject.SetActive(val < max);
        if (val < max)
        {
            var maxHero = UserUnit.GetMaxHeroLevel();
            // The refill interval shrinks as the top hero level rises. With the default
            // coefficient of 600 and a max hero level of 11, the divider is 600 / 20 = 30, which
            // is added to the stored energy timer before formatting.
            var divider = DataStorage.GetConstant("EnergyTimeCoef", 600) / (9 + maxHero);
            _energyTimer.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserRes.EnergyTimer + divider);
        }
    }
}
