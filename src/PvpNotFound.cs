/*
 * On the repeat button, returns to the previous screen; otherwise uses base handling.
 */
using UnityEngine;
using UnityEngine.UI;

class PvpNotFound : GuiScreen
{
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_repeat")
        {
            _manager.MoveScreenBack();
        }
        else
            base.OnBtnClick(btn);
    }
}
