/*
 * Collects the location's navmesh obstacles on wake, keeps them disabled until StartLive turns
 * them on, and lets callers read each obstacle's collider by index.
 */
using UnityEngine;
using UnityEngine.AI;

// ReSharper disable once CheckNamespace
internal class BattleLocView : ExtMonoBeh {
    private NavMeshObstacle[] _obstacles;
    private Collider[] _colliders;

    public static BattleLocView Instance { get; private set; }

    private void Awake() {
        Instance = this;

        _obstacles = GetComponentsInChildren<NavMeshObstacle>();
        _colliders = new Collider[_obstacles.Length];

        for (var i = 0; i < _obstacles.Length; i++) {
            _obstacles[i].enabled = false;
            // Colliders share indexes with obstacles, so GetCollider accepts 0 to Count-1 and
            // returns null where an obstacle has no collider.
            _colliders[i] = _obstacles[i].GetComponent<Collider>();
        }
    }

    public void StartLive() {
        for (var i = 0; i < _obstacles.Length; i++) {
            _obstacles[i].enabled = true;
        }
    }

    public int Count {
        get { return _obstacles.Length; }
    }

    public Collider GetCollider(int idx) {
        return _colliders[idx];
    }
}
