/// <summary>
/// Holds the shadow and target-marker images drawn under a unit. Awake finds both and hides the
/// marker, Setup sizes the shadow from a radius, and the setters toggle each image.
/// </summary>
internal class OverHudBottom : UnityEngine.MonoBehaviour {
    private UnityEngine.UI.Image _shadow;
    private UnityEngine.UI.Image _target;
        
    public void Awake() {
        _shadow = Helper.GetChild<UnityEngine.UI.Image>(gameObject, "shadow");
        _target = Helper.GetChild<UnityEngine.UI.Image>(gameObject, "ico_target");
        _target.enabled = false;
    }

    public void Setup(int maxHealth, float radius) {                        
        UnityEngine.RectTransform rt = _shadow.GetComponent<UnityEngine.RectTransform>();
        UnityEngine.Vector2 sdelta = rt.sizeDelta;
        // Both sides become radius times 220 UI units, so a radius of 0.5 gives a 110 by 110
        // shadow.
        sdelta.x = sdelta.y = radius * 220;
        rt.sizeDelta = sdelta;
    }

    public void SetShadowVis(bool val) {
        _shadow.enabled = val;
    }

    public void SetTargetVis(bool vis) {
        _target.enabled = vis;
    }
}
