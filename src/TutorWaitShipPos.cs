/*
 * Guides the player to sail a named ship into a target area on the map. DoStart finds the ship by
 * name and caches its transform, navigation agent and position. IsFinished does the polling work:
 * it warns when the ship sits idle, shows the compass by distance, and tests a circle or rectangle
 * around the centre. Reaching the area stops the ship's agent, and opening the adv_info screen
 * also ends the step.
 */
using UnityEngine;
using UnityEngine.AI;
using utils;

class TutorWaitShipPos : TutorSpokenHead
{
    private readonly Vector3 _center;
    private readonly float _radius;
    private readonly float _width;
    private readonly float _height;
    private readonly string _shipName;

    private Transform _ship;
    private NavMeshAgent _agent;
    private bool _isFinished = false;
    private Vector3 _oldShipPos;
    /// <summary>
    /// Idle countdown in seconds; it is reset to 4 whenever the ship moves.
    /// </summary>
    private float _waitTime = 4;

    public TutorWaitShipPos(JSONNode node):base(node)
    {
        _center = node.GetVector("Center", Vector3.zero);
        _radius = node.GetFloat("Radius", 0f);
        _width = node.GetFloat("Width", 0f);
        _height = node.GetFloat("Height", 0f);
        _shipName = node.GetKey("Ship", string.Empty);
    }

    public override void DoStart()
    {
        base.DoStart();

        Object[] ships = Object.FindObjectsOfType(typeof(ShipLoader));
        foreach (Object t in ships)
        {
            ShipLoader ship = t as ShipLoader;
            if (ship != null && ship.name == _shipName)
            {
                _ship = ship.transform;
                _agent = ship.GetComponent<NavMeshAgent>();
                _oldShipPos = _ship.position;
                break;
            }
        }
        
        _spokenHead.ShowKompas(true);
    }

    public override bool IsFinished()
    {
        if (_ship != null)
        {
            float checkShipSpeed = (_oldShipPos - _ship.position).magnitude;
            // Movement is measured from the last recorded position, which only updates on
            // movement, so slow drift builds up until it passes 0.001.
            if (Helper.IsEqual(checkShipSpeed, 0f, 0.001f))
            {
                _waitTime -= Time.deltaTime;
                if (_waitTime < 0)
                    MessagesController.ShowMessage(Lang.Get("tutor_stage0_pirate_warning_2"), 3f);
            }
            else
            {
                if (_waitTime < 0)
                    MessagesController.Hide();

                _oldShipPos = _ship.position;
                _waitTime = 4;
            }


            Vector3 center = _center;
            // A zero Center means the arrow target's position is used instead.
            if (_center == Vector3.zero)
                center = _arrowTarget.position;

            if (_place == "island3" && _agent.hasPath)
            {
                _spokenHead.ChangeText(string.Empty);
                _spokenHead.SetPers(string.Empty);
            }

            float dist = (_ship.position - center).magnitude;
            bool finished;

            // A nonzero Radius selects a circle. Otherwise Width and Height form an XZ rectangle:
            // for example, centre (10,0,20) with Width 8 and Height 4 accepts x in (6,14) and z in
            // (18,22).
            if (!Helper.IsEqual(_radius, 0f, 0.001f))
                finished = (_ship.position - center).magnitude < _radius;
            else
            {
                float x = _ship.position.x;
                float y = _ship.position.z;

                finished = x > center.x - _width * 0.5f && x < center.x + _width * 0.5f && y > center.z - _height * 0.5f && y < center.z + _height * 0.5f;
            }

            // The compass shows only while the ship is more than 60 units from the centre.
            _spokenHead.ShowKompas(dist > 60);

            if (!finished && ScreenManager.Instance.GetCurScreen().name == "adv_info")
            {
                _spokenHead.ShowKompas(false);
                _spokenHead.SetArrow(null, 0, ArrowSide.Top);
                _isFinished = true;
                _spokenHead.ChangeText(string.Empty);
                _spokenHead.SetPers(string.Empty);
            }

            if (finished)
            {
                _spokenHead.ShowKompas(false);
                _spokenHead.SetArrow(null, 0, ArrowSide.Top);
                
                TutorialMapScreenManager tmsm = ScreenManager.Instance as TutorialMapScreenManager;
                if (tmsm != null)
                {
                    tmsm.Ship.isStopped = true;
                    tmsm.Ship.enabled = false;
                }
                    
                _isFinished = true;
            }
        }
            
        // If no ship with the configured name was found, this stays false.
        return _isFinished;
    }
}
