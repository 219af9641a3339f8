// Stand-in for Unity's RectTransformUtility: the conversions between world, screen and rect-local points, real math.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Without a camera (an overlay canvas) world and screen points are the same.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float enter)) { localPoint = Vector2.zero; return false; }
                world = ray.GetPoint(enter);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        /// <summary>The world point on the rect's plane under the screen point; without a camera the screen point itself.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (cam == null) return true;
            var ray = cam.ScreenPointToRay(screenPoint);
            if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float enter)) { worldPoint = Vector3.zero; return false; }
            worldPoint = ray.GetPoint(enter);
            return true;
        }
    }
}
