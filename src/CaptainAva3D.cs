/*
 * Replaces the child 3D portrait, destroying the previous clone before cloning the
 * "Portraits/<name>_3d" resource.
 */
using UnityEngine;

class CaptainAva3D : ExtMonoBeh
{
    private GameObject _icon;

    public void Setup(string prefub)
    {
        if (_icon != null)
            DestroyImmediate(_icon);

        var pref = Resources.Load<GameObject>("Portraits/" + prefub + "_3d");
        _icon = Helper.Clone(pref, transform);
    }
}
