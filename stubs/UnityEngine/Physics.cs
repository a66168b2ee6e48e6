// Stand-in for UnityEngine (not Unity's code): Collider (enabled only), Collision and ContactPoint; there is no physics:
// the host reports a collision through the stand-in-only EngineHost.Collide.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public ContactPoint[] contacts { get; internal set; }
    }

    public static partial class EngineHost
    {
        // Stand-in only: something hit the object at these points; its behaviours hear OnCollisionEnter.
        public static void Collide(GameObject target, params Vector3[] points)
        {
            var collision = new Collision { contacts = System.Array.ConvertAll(points, p => new ContactPoint { point = p }) };
            Lifecycle.SendToObject(target, "OnCollisionEnter", collision);
        }
    }
}
