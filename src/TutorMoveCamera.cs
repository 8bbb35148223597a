/*
 * Base tutorial step that eases the main camera each frame toward a target X/Z point and,
 * optionally, a zoom value. It works with whichever camera component is present. Subclasses get
 * the movement by calling base.DoUpdate. When the position, and the zoom if one is set, are within
 * tolerance, the target is zeroed, which stops further movement.
 */
using UnityEngine;
using utils;

class TutorMoveCamera : TutorAction
{
    /// <summary>
    /// The target X; _cameraY is applied to the world Z axis.
    /// </summary>
    private float _cameraX;
    private float _cameraY;
    /// <summary>
    /// The meaning depends on the camera: CameraRotate distance, orthographic size or field of
    /// view. Zero or less leaves the zoom alone.
    /// </summary>
    private readonly float _cameraSize;
    /// <summary>
    /// Defaults to 1 and grows while the camera moves, so the easing speeds up over time.
    /// </summary>
    private float _cameraSpeed;

    public TutorMoveCamera(JSONNode node)
    {
        _cameraX = node.GetFloat("CameraX");
        _cameraY = node.GetFloat("CameraY");
        _cameraSize = node.GetFloat("CameraSize");
        _cameraSpeed = node.GetFloat("CameraSpeed", 1);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        MoveCamera();
    }

    private void MoveCamera()
    {
        if (Camera.main != null)
        {
            // A target of (0, 0) means movement is off, so the world origin itself cannot be
            // requested as a target.
            if (!Helper.IsEqual(_cameraX, 0) || !Helper.IsEqual(_cameraY, 0))
            {
                // Each frame closes this fraction of the remaining gap. Example: speed 1 with
                // deltaTime 0.02 moves x from 0 toward 10 by 0.2.
                float delta = _cameraSpeed * Time.deltaTime;
                BattleCamera battleCamera = Camera.main.GetComponent<BattleCamera>();
                CameraRotate cameraRotate = Camera.main.GetComponent<CameraRotate>();
                CameraIsland cameraIsland = Camera.main.GetComponent<CameraIsland>();
                bool finishMoveZ;
                bool finishMoveX;
                bool finishMoveZoom = false;
                // The battle camera moves its Center, and zoom counts as done here. A configured
                // size can still reset that flag below.
                if (battleCamera != null)
                {
                    var boundCenter = battleCamera.Center;
                    boundCenter.x += (_cameraX - boundCenter.x)*delta;
                    boundCenter.z += (_cameraY - boundCenter.z)*delta;
                    battleCamera.Center = boundCenter;
                    finishMoveZ = Helper.IsEqual(boundCenter.z, _cameraY, 0.1f);
                    finishMoveX = Helper.IsEqual(boundCenter.x, _cameraX, 0.1f);
                    finishMoveZoom = true;
                }
                else
                {
                    // Without a BattleCamera, the CameraIsland transform is moved and then
                    // limited; the X check reads the position after ApplyLimits.
                    Vector3 pos = cameraIsland.transform.position;
                    pos.x += (_cameraX - pos.x) * delta;
                    pos.z += (_cameraY - pos.z) * delta;
                    cameraIsland.transform.position = pos;
                    cameraIsland.ApplyLimits();
                    finishMoveZ = Helper.IsEqual(pos.z, _cameraY, 0.1f);
                    finishMoveX = Helper.IsEqual(cameraIsland.transform.position.x, _cameraX, 0.1f);
                }
                // The zoom target goes to CameraRotate distance (tolerance 0.02) if present,
                // otherwise to orthographic size or field of view (tolerance 0.1).
                if (_cameraSize > 0)
                {
                    if (cameraRotate != null)
                    {
                        cameraRotate.Distance += (_cameraSize - cameraRotate.Distance)*delta;
                        finishMoveZoom = Helper.IsEqual(cameraRotate.Distance, _cameraSize, 0.02f);
                    }
                    else
                    {
                        if (Camera.main.orthographic)
                        {
                            Camera.main.orthographicSize +=
                                (_cameraSize - Camera.main.orthographicSize)*delta;
                            finishMoveZoom = Helper.IsEqual(Camera.main.orthographicSize, _cameraSize, 0.1f);
                        }
                        else
                        {
                            Camera.main.fieldOfView += (_cameraSize - Camera.main.fieldOfView)*delta;
                            finishMoveZoom = Helper.IsEqual(Camera.main.fieldOfView, _cameraSize, 0.1f);
                        }
                    }
                }


                // The speed rises by 2 per second of frames; for example, after one second of
                // movement a speed of 1 becomes about 3.
                _cameraSpeed += 2f * Time.deltaTime;
                if (finishMoveX && finishMoveZ)
                {
                    // The target is zeroed only when X and Z are both reached and the zoom is
                    // unset or reached.
                    if (Helper.IsEqual(_cameraSize, 0) || finishMoveZoom)
                    {
                        _cameraX = 0;
                        _cameraY = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets subclasses stop the camera by zeroing the target, the same way a finished move does.
    /// </summary>
    protected void DisableCameraMoving()
    {
        _cameraX = 0;
        _cameraY = 0;        
    }
}
