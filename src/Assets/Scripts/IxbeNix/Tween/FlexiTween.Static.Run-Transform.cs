/*
 * Extension methods that turn continuous Transform motion into Runner instances ticking every
 * frame. None of them sets a counter, so each runs until its coroutine is stopped unless the
 * caller adds one. Each callback receives the current frame's delta time, scaled or unscaled
 * according to the runner's setting. The translate vector, the euler angles, the angle and
 * maxDegrees are therefore rates per second. The returned runners are not started; start them with
 * StartWith or StartGlobal.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace IxbeNix.Tween
{
    // run transform
    public static partial class FlexiTween
    {
        // translate

        [NotNull]
        public static Runner RunTranslate([NotNull] this Transform transform, Vector3 translate, Space space)
        {
            // Multiplying by the frame's delta time makes translate a velocity. With translate (0,
            // 2, 0) and a 0.016 s frame the object moves 0.032 units that frame.
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) => transform.Translate(translate * time, space));
        }

        [NotNull]
        public static Runner RunTranslate([NotNull] this Transform transform, Vector3 translate, Transform relative)
        {
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
                transform.Translate(translate * time, relative));
        }

        // rotate

        [NotNull]
        public static Runner RunRotate([NotNull] this Transform transform, Vector3 eulerAngles, Space space)
        {
            // The euler angles are degrees per second, applied in the given space each frame.
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
                transform.Rotate(eulerAngles * time, space));
        }

        [NotNull]
        public static Runner RunRotateAround([NotNull] this Transform transform, Vector3 point, Vector3 axis,
            float angle)
        {
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
                transform.RotateAround(point, axis, angle * time));
        }

        [NotNull]
        public static Runner RunRotateAround([NotNull] this Transform transform, Transform point, Vector3 axis,
            float angle)
        {
            // The pivot Transform's position is read every frame, so the orbit follows a moving
            // pivot.
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
                transform.RotateAround(point.position, axis, angle * time));
        }

        [NotNull]
        public static Runner RunRotateTowards([NotNull] this Transform transform, Quaternion to, Space space,
            float maxDegrees)
        {
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
            {
                // RotateTowards never passes its target. Once the remaining angle is smaller than
                // this frame's budget the rotation lands exactly on the target, and later ticks
                // leave it unchanged.
                var degree = maxDegrees * time;
                if (space == Space.World)
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, to, degree);
                else
                    transform.localRotation = Quaternion.RotateTowards(transform.localRotation, to, degree);
            });
        }

        [NotNull]
        public static Runner RunRotateTowards([NotNull] this Transform transform, Transform to, Space space,
            float maxDegrees)
        {
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
            {
                var degree = maxDegrees * time;
                // The target Transform is read every frame. In Self space the two local rotations
                // are compared directly, each relative to its own parent.
                if (space == Space.World)
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, to.rotation, degree);
                else
                    transform.localRotation =
                        Quaternion.RotateTowards(transform.localRotation, to.localRotation, degree);
            });
        }

        // look at

        [NotNull]
        public static Runner RunLookAt([NotNull] this Transform transform, Transform point, Vector3 worldUp)
        {
            // The time argument is unused. The object re-aims at the point's current position on
            // every tick.
            return new Runner().SetFrameTick(1)
                .AddUpdate((runnable, time) => transform.LookAt(point, worldUp));
        }

        [NotNull]
        public static Runner RunLookAt([NotNull] this Transform transform, Vector3 point, Vector3 worldUp)
        {
            return new Runner().SetFrameTick(1)
                .AddUpdate((runnable, time) => transform.LookAt(point, worldUp));
        }

        // follow

        [NotNull]
        public static Runner RunFollowPosition([NotNull] this Transform transform, Transform point, Vector3 velocity,
            Vector3 distance, float smoothTime, float maxSpeed = float.PositiveInfinity)
        {
            // velocity is a by-value parameter captured by the closure. Passing it by ref lets
            // SmoothDamp keep its running velocity from frame to frame; the caller's own Vector3
            // is not updated.
            return new Runner().SetFrameTick(1).AddUpdate((runnable, time) =>
            {
                // The goal is distance mapped through the followed Transform's local space, so the
                // offset turns and scales with the target. The frame's delta time is passed as
                // SmoothDamp's deltaTime, so an unscaled runner smooths in real time.
                transform.position = Vector3.SmoothDamp(transform.position, point.TransformPoint(distance), ref velocity,
                    smoothTime, maxSpeed, time);
            });
        }
    }
}
