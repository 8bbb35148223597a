/*
 * Town hall screen: on start it collects every TawnHallItem child, and OnShow refreshes each one
 * with the grayscale material. A click on an item opens the speed-up screen while that building is
 * upgrading, or the upgrade screen otherwise.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

internal class TawnHallWindow : GuiScreen
{
    private TawnHallItem[] _items;
    public Material Grayscale;

    protected override void OnStart()
    {
        base.OnStart();
        if (BuildSettings.UseBundles)
        {
            // With bundles the shader is looked up again by its own name, so the material uses the
            // shader found at runtime.
            Grayscale.shader = Shader.Find(Grayscale.shader.name);
        }
        _items = GetComponentsInChildren<TawnHallItem>();
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_close" || btn.name == "btn_close_bkg")
        {
            _manager.MoveScreenBack();
        }
        else
        {
            TawnHallItem item = btn.GetComponent<TawnHallItem>();
            if (item != null)
            {
                if (item.IsUpgrading)
                    _manager.SwitchScreen("speed_up  " + ((int) (item.Building)));
                else
                    _manager.SwitchScreen("upgrade  " + (int) (item.Building));
            }
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        foreach (TawnHallItem item in _items)
        {
            item.Setup(Grayscale);
        }
    }
}
