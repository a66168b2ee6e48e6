// Stand-in for UnityEngine (not Unity's code): RectTransformUtility - screen points against a RectTransform.
namespace UnityEngine
{
    // The stand-in's canvases draw nothing, so a screen point is taken as the world point (x, y) on the
    // rectangle's plane, as on an overlay canvas; the camera is not used.
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            return rect.rect.Contains(local);
        }
    }
}
