/*
 * Clickable environment object that caches its transform and collider and derives its size from a
 * NavMeshObstacle.
 */
using System;
using UnityEngine.AI;
using UnityEngine;

class EnvView : ExtMonoBeh
{
    public EnvType EnvType;
    Transform _self;
    float _size;
    Collider _collider;

    public Collider Collider
    {
        get { return _collider; }
    }

    public System.Action<EnvView> OnClick;
    
    void Awake()
    {
        _self = transform;
        var oscl = GetComponent<NavMeshObstacle>();
        if (oscl != null)
            _size = oscl.radius * transform.localScale.x;
        _collider = GetComponent<Collider>();
    }

    public float Size()
    {
        return _size;
    }

    public void DoClick()
    {
        if (OnClick != null)
            OnClick(this);
    }

    public Vector3 Position
    {
        get { return _self.position; }
    }
}
