/*
 * Shows the hint widget only while a target is set, and each DoUpdate places it ten units above
 * that target through OverHUD.
 */
using UnityEngine;

// Виджет отображения подсказки про юнит.
class BaseHint {

   GameObject _gui;
   Transform _target;

   public BaseHint(GameObject gui) {
      _gui = gui;
   }

   public void SetTarget(Transform target) {
      _target = target;
      _gui.SetActive(_target != null);
   }

   public void DoUpdate() {
      if (_target == null) { return; }
      _gui.transform.position = OverHUD.GetPosSlowly(_target, Vector3.up*10);
   } 
}
