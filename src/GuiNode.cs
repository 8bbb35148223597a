/*
 * Visible reads activeSelf, so it stays true under an inactive parent.
 */
using UnityEngine;

public class GuiNode : MonoBehaviour {
   
   public bool Visible{
      get {
         return gameObject.activeSelf;
      }
      set {
         gameObject.SetActive(value);
      }
   }
}
