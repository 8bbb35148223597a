// Stand-in for the Unity engine (UnityEngine.Camera): renders nothing; projects points between world
// and screen with its transform, field of view and Screen's size.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float _fieldOfView = 60f;
        private float _orthographicSize = 5f;
        private float _farClipPlane = 1000f;

        // The first enabled camera tagged "MainCamera" on an active object, as in Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float farClipPlane
        {
            get { return _farClipPlane; }
            set { _farClipPlane = value; }
        }

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public bool orthographic { get; set; }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        /// <summary>
        /// Held only: the projections below always measure against Screen's size, whereas Unity
        /// measures against the target texture's size when one is set.
        /// </summary>
        public RenderTexture targetTexture { get; set; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * ScreenWidth, viewport.y * ScreenHeight, viewport.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * Aspect;
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float dx = position.x / ScreenWidth - 0.5f;
            float dy = position.y / ScreenHeight - 0.5f;
            Vector3 origin;
            Vector3 through;
            if (orthographic)
            {
                float halfHeight = HalfHeightAt(0f);
                origin = transform.TransformPoint(new Vector3(dx * 2f * halfHeight * Aspect, dy * 2f * halfHeight, 0f));
                through = transform.TransformPoint(new Vector3(dx * 2f * halfHeight * Aspect, dy * 2f * halfHeight, 1f));
            }
            else
            {
                // The perspective ray starts at the camera's position, while Unity starts it on
                // the near clip plane; the direction through the screen point is the same.
                float halfHeight = HalfHeightAt(1f);
                origin = transform.position;
                through = transform.TransformPoint(new Vector3(dx * 2f * halfHeight * Aspect, dy * 2f * halfHeight, 1f));
            }
            return new Ray(origin, (through - origin).normalized);
        }

        private static float ScreenWidth
        {
            get { return Math.Max(1, Screen.width); }
        }

        private static float ScreenHeight
        {
            get { return Math.Max(1, Screen.height); }
        }

        private static float Aspect
        {
            get { return ScreenWidth / ScreenHeight; }
        }

        // Half the height of the view at the given distance in front of the camera.
        private float HalfHeightAt(float distance)
        {
            if (orthographic)
            {
                return _orthographicSize;
            }
            return distance * (float)Math.Tan(_fieldOfView * 0.5 * Math.PI / 180.0);
        }
    }
}
