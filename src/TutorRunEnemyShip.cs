/*
 * Tutorial step that sends a named ship to a position with its NavMeshAgent. It plays the sail
 * opening and then the wind animations. It completes once the ship is within 5 units of the
 * target, playing the closing sail animations at that point.
 */
using UnityEngine;
using UnityEngine.AI;
using utils;

class TutorRunEnemyShip : TutorAction
{
    private readonly string _shipName;
    private readonly Vector3 _pos;
    private NavMeshAgent _ship;
    private ShipCloth _shipCloth;

    public TutorRunEnemyShip(JSONNode node)
    {
        _shipName = node.GetKey("Ship");
        _pos = node.GetVector("Pos");
    }

    public override void DoStart()
    {
        base.DoStart();
        // The ship is found through Helper.GetRootObject by the Ship key; DoStart must run before
        // IsFinished, which uses _ship and _shipCloth.
        _ship = Helper.GetRootObject<NavMeshAgent>(_shipName);
        _ship.SetDestination(_pos);
        _shipCloth = _ship.GetComponentInChildren<ShipCloth>();
        foreach (Animation animation in _shipCloth.sails)
        {
            animation.Play("open");
            animation.CrossFadeQueued("wind");
        }
    }

    public override bool IsFinished()
    {
        // The distance is recomputed on every call. Example: a ship 4 units from the target counts
        // as arrived, while one 6 units away does not.
        bool finish = (_ship.transform.position - _pos).magnitude < 5;
        if (finish)
        {
            // The close and closed animations are started on every call that returns true.
            foreach (Animation animation in _shipCloth.sails)
            {
                animation.Play("close");
                animation.CrossFadeQueued("closed");
            }
        }
        return finish;
    }
}
