// Stand-in for the Unity engine (UnityEngine.RectTransformUtility): screen/UI point conversions. Without a camera (or for a
// screen-space UI) a screen point is taken as a world point, as Unity does for an overlay canvas.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect == null ? 0f : rect.position.z);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 worldPoint;
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint);
            Vector3 p = rect == null ? worldPoint : rect.InverseTransformPoint(worldPoint);
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
