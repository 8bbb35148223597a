/*
 * Pops a button in when it is shown: Show(true) from an inactive state resets scale to zero, and
 * Update then grows it back to full size.
 */
using UnityEngine;

public class BuildingButton : MonoBehaviour {
  private Transform _self;
  float _showAnimTimer = -1;

  void Awake()
  {
      _self = transform;
  }

  void Update()
  {
      // The timer falls from 1 at six units per second, so scale goes from 0 to 1 in about a sixth
      // of a second.
      _showAnimTimer -= Time.deltaTime*6;
      if (_showAnimTimer < 0)
      {
          _self.localScale = Vector3.one;
      }
      else
      {
          _self.localScale = Vector3.one*(1 - _showAnimTimer);
      }
  }
  
  public void Show(bool state)
  {
      if (state && !gameObject.activeSelf)
      {
          _showAnimTimer = 1;
          transform.localScale = Vector3.zero;
      }

      gameObject.SetActive(state);
  }
}
