/*
 * Extension methods that animate a Transform's position, scale and rotation, plus a decaying
 * shake. Position and rotation tweens return a SpaceTweener; its Space, set with SetSpace before
 * starting, decides whether local or world values are read and written. Their From, To and Add
 * forms keep the start value in a TransformTweener's Vector3 or Quaternion slot. An AddBegin
 * callback fills that slot, and Tweener raises it through its Initialized event only on the first
 * enumeration. Scale tweens instead read localScale when the method is called. Path forms take the
 * space as an argument and hand segments to a PathTweener.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace IxbeNix.Tween
{
    // tween transform
    public static partial class FlexiTween
    {
        // position
        public static SpaceTweener TweenPosition([NotNull] this Transform transform, Vector3 from, Vector3 to)
        {
            var tweener = new SpaceTweener();
            tweener.AddUpdate((tweenable, value) =>
            {
                // The space is read from the tweener on every update rather than captured. It
                // therefore reflects whatever SetSpace stored before the tween started.
                if ((tweenable as SpaceTweener).Space == Space.Self)
                    transform.localPosition = Vector3.LerpUnclamped(from, to, value);
                else
                    transform.position = Vector3.LerpUnclamped(from, to, value);
            });
            return tweener;
        }

        [NotNull]
        public static SpaceTweener TweenPositionFrom([NotNull] this Transform transform, Vector3 from)
        {
            var tweener = new TransformTweener();
            // AddBegin registers on Initialized, so this snapshot is taken once, the first time
            // the tweener is enumerated. A replay after Reset reuses the same snapshot even if the
            // object has moved since.
            tweener.AddBegin(tweenable =>
            {
                (tweenable as TransformTweener).Vector3 = (tweenable as TransformTweener).Space == Space.Self
                    ? transform.localPosition
                    : transform.position;
            });
            tweener.AddUpdate((tweenable, value) =>
            {
                // Runs from the given position to the snapshot. The object jumps to from on the
                // first frame and then returns to where it stood when the tween first started.
                if ((tweenable as SpaceTweener).Space == Space.Self)
                    transform.localPosition =
                        Vector3.LerpUnclamped(from, (tweenable as TransformTweener).Vector3, value);
                else
                    transform.position =
                        Vector3.LerpUnclamped(from, (tweenable as TransformTweener).Vector3, value);
            });
            return tweener;
        }

        [NotNull]
        public static SpaceTweener TweenPositionTo([NotNull] this Transform transform, Vector3 to)
        {
            var tweener = new TransformTweener();
            // The start point is captured in the chosen space at first enumeration rather than at
            // creation. Motion applied between building and starting the tween is therefore
            // respected.
            tweener.AddBegin(tweenable =>
            {
                (tweenable as TransformTweener).Vector3 = (tweenable as TransformTweener).Space == Space.Self
                    ? transform.localPosition
                    : transform.position;
            });
            tweener.AddUpdate((tweenable, value) =>
            {
                if ((tweenable as SpaceTweener).Space == Space.Self)
                    transform.localPosition =
                        Vector3.LerpUnclamped((tweenable as TransformTweener).Vector3, to, value);
                else
                    transform.position =
                        Vector3.LerpUnclamped((tweenable as TransformTweener).Vector3, to, value);
            });
            return tweener;
        }

        [NotNull]
        public static SpaceTweener TweenPositionAdd([NotNull] this Transform transform, Vector3 add)
        {
            var tweener = new TransformTweener();
            tweener.AddBegin(tweenable =>
            {
                (tweenable as TransformTweener).Vector3 = (tweenable as TransformTweener).Space == Space.Self
                    ? transform.localPosition
                    : transform.position;
            });
            tweener.AddUpdate((tweenable, value) =>
            {
                // The target is snapshot + add, recomputed on each update from the stored
                // snapshot. With a snapshot of (1, 0, 0) and add (0, 2, 0) the object ends at (1,
                // 2, 0).
                if ((tweenable as SpaceTweener).Space == Space.Self)
                    transform.localPosition =
                        Vector3.LerpUnclamped((tweenable as TransformTweener).Vector3,
                            (tweenable as TransformTweener).Vector3 + add, value);
                else
                    transform.position =
                        Vector3.LerpUnclamped((tweenable as TransformTweener).Vector3,
                            (tweenable as TransformTweener).Vector3 + add, value);
            });
            return tweener;
        }

        [NotNull]
        public static PathTweener TweenPositionPath([NotNull] this Transform transform, [NotNull] Vector3[] path,
            Space space)
        {
            // Here the space is fixed when the path tweener is built, not read from a
            // SpaceTweener.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
            {
                if (space == Space.Self)
                    transform.localPosition = Vector3.LerpUnclamped(path[from], path[to], value);
                else
                    transform.position = Vector3.LerpUnclamped(path[from], path[to], value);
            });
        }
        
        // shake

        [NotNull]
        public static Tweener TweenShake([NotNull] this Transform transform, float positionAmount, float rotationAmount)
        {
            // Position and rotation are captured in world space when the method is called. Every
            // frame's random offset is applied to these fixed bases, so offsets never pile up.
            var position = transform.position;
            var rotation = transform.rotation;
            return new Tweener().AddUpdate((tweenable, value) =>
            {
                // A plain Tweener is used, so value is linear time / Duration.
                // Random.insideUnitSphere yields a vector of length at most 1, scaled by
                // positionAmount and by 1 - value. At value 0.75 the jitter radius is a quarter of
                // positionAmount, and the final update with value 1 puts the object exactly back
                // on the captured position.
                transform.position = position +
                                     UnityEngine.Random.insideUnitSphere * positionAmount *
                                     Mathf.LerpUnclamped(1, 0, value);
                // The rotation jitter uses the same decay. The random vector is read as euler
                // angles in degrees, up to rotationAmount, and composed on the right of the
                // captured rotation.
                transform.rotation = rotation * Quaternion.Euler(UnityEngine.Random.insideUnitSphere *
                                                                 rotationAmount *
                                                                 Mathf.LerpUnclamped(1, 0, value));
            });
        }

        // scale
        
        [NotNull]
        public static EaseTweener TweenScale([NotNull] this Transform transform, Vector3 from, Vector3 to)
        {
            // Scale always works on localScale, so these tweens have no space option.
            return new EaseTweener().AddUpdate((tweenable, value) =>
                transform.localScale = Vector3.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenScaleFrom([NotNull] this Transform transform, Vector3 from)
        {
            return TweenScale(transform, from, transform.localScale);
        }

        [NotNull]
        public static EaseTweener TweenScaleTo([NotNull] this Transform transform, Vector3 to)
        {
            return TweenScale(transform, transform.localScale, to);
        }

        [NotNull]
        public static EaseTweener TweenScaleAdd([NotNull] this Transform transform, Vector3 add)
        {
            // The start is read at call time, and the target is fixed as start + add. With
            // localScale (1, 1, 1) and add (0.5, 0, 0) the tween ends at (1.5, 1, 1).
            var from = transform.localScale;
            return TweenScale(transform, from, from + add);
        }

        [NotNull]
        public static PathTweener TweenScalePath([NotNull] this Transform transform, [NotNull] Vector3[] path)
        {
            // A path of n scales gives n - 1 equal segments. Fewer than two elements make the
            // PathTweener constructor throw.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                transform.localScale = Vector3.LerpUnclamped(path[from], path[to], value));
        }

        // rotation

        [NotNull]
        public static SpaceTweener TweenRotation([NotNull] this Transform transform, Quaternion from, Quaternion to)
        {
            var tweener = new SpaceTweener();
            tweener.AddUpdate((tweenable, value) =>
            {
                // SlerpUnclamped lets eased fractions beyond 1 keep rotating past the target along
                // the same arc.
                if ((tweenable as SpaceTweener).Space == Space.Self)
                    transform.localRotation = Quaternion.SlerpUnclamped(from, to, value);
                else
                    transform.rotation = Quaternion.SlerpUnclamped(from, to, value);
            });
            return tweener;
        }

        [NotNull]
        public static SpaceTweener TweenRotationFrom([NotNull] this Transform transform, Quaternion from)
        {
            var tweener = new TransformTweener();
            // The start rotation goes into the Quaternion slot with the same once-only capture as
            // the position forms, in whichever space is set at first enumeration.
            tweener.AddBegin(tweenable =>
            {
                (tweenable as TransformTweener).Quaternion = (tweenable as TransformTweener).Space == Space.Self
                    ? transform.localRotation
                    : transform.rotation;
            });
            tweener.AddUpdate((tweenable, value) =>
            {
                if ((tweenable as TransformTweener).Space == Space.Self)
                    transform.localRotation =
                        Quaternion.SlerpUnclamped(from, (tweenable as TransformTweener).Quaternion, value);
                else
                    transform.rotation =
                        Quaternion.SlerpUnclamped(from, (tweenable as TransformTweener).Quaternion, value);
            });
            return tweener;
        }

        [NotNull]
        public static SpaceTweener TweenRotationTo([NotNull] this Transform transform, Quaternion to)
        {
            var tweener = new TransformTweener();
            tweener.AddBegin(tweenable =>
            {
                (tweenable as TransformTweener).Quaternion = (tweenable as TransformTweener).Space == Space.Self
                    ? transform.localRotation
                    : transform.rotation;
            });
            tweener.AddUpdate((tweenable, value) =>
            {
                // Slerps from the snapshot to the fixed target, so the rotation path starts from
                // wherever the object was facing when the tween first ran.
                if ((tweenable as TransformTweener).Space == Space.Self)
                    transform.localRotation =
                        Quaternion.SlerpUnclamped((tweenable as TransformTweener).Quaternion, to, value);
                else
                    transform.rotation = Quaternion.SlerpUnclamped((tweenable as TransformTweener).Quaternion, to,
                        value);
            });
            return tweener;
        }

        [NotNull]
        public static SpaceTweener TweenRotationAdd([NotNull] this Transform transform, Quaternion add)
        {
            var tweener = new TransformTweener();
            tweener.AddBegin(tweenable =>
            {
                (tweenable as TransformTweener).Quaternion = (tweenable as TransformTweener).Space == Space.Self
                    ? transform.localRotation
                    : transform.rotation;
            });
            tweener.AddUpdate((tweenable, value) =>
            {
                // add is multiplied on the right of the captured rotation, so it turns the object
                // about its own axes as they were at the start. A start of identity and add of
                // Euler(0, 90, 0) ends turned 90 degrees about Y.
                if ((tweenable as TransformTweener).Space == Space.Self)
                    transform.localRotation =
                        Quaternion.SlerpUnclamped((tweenable as TransformTweener).Quaternion,
                            (tweenable as TransformTweener).Quaternion * add, value);
                else
                    transform.rotation =
                        Quaternion.SlerpUnclamped((tweenable as TransformTweener).Quaternion,
                            (tweenable as TransformTweener).Quaternion * add, value);
            });
            return tweener;
        }

        [NotNull]
        public static PathTweener TweenRotationPath([NotNull] this Transform transform, [NotNull] Quaternion[] path,
            Space space)
        {
            // Like the position path, the space is fixed at construction, and each segment slerps
            // between neighbouring rotations.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
            {
                if (space == Space.Self)
                    transform.localRotation = Quaternion.SlerpUnclamped(path[from], path[to], value);
                else
                    transform.rotation = Quaternion.SlerpUnclamped(path[from], path[to], value);
            });
        }
    }
}
