/*
 * Drives value tweens as Unity coroutines, plus extension methods that chain, interleave and start
 * them. Run is the core: it waits an optional delay, passes an eased 0-to-1 progress value to a
 * callback once per frame, and then finishes with exactly 1. Every Transform helper wraps Run in a
 * callback that interpolates position, rotation, scale or all three between two endpoints. The To
 * and Add overloads take one endpoint from the transform's current value at the moment the helper
 * is called. Append, Meanwhile and Parallel combine enumerators, and RunOn and YieldAndRun hand
 * the result to a MonoBehaviour to run.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Ixvalin.Tween
{
    /// <summary>
    /// Holds no fields, so each call builds an independent enumerator and no two tweens share
    /// state.
    /// </summary>
    [Obsolete]
    public static class Tweener
    {
        /// <summary>
        /// Receives the eased progress for the current frame; the Transform helpers use it as the t
        /// of an unclamped lerp or slerp.
        /// </summary>
        public delegate void TweenerCallback(float value);

        /// <summary>
        /// The iterator body runs lazily, so nothing happens until the enumerator is first
        /// advanced, for example by StartCoroutine; that includes the null check and the delay. A
        /// duration of zero or less skips the loop, and the callback is then called once with 1.
        /// </summary>
        [Obsolete]
        public static IEnumerator Run(TweenerCallback callback, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // A null callback ends at once, without waiting out the delay.
            if (callback == null)
                yield break;

            // With a delay of zero or less nothing is yielded, so the first callback comes on the
            // very first advance.
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            // Time is accumulated locally from frame deltas, so each enumerator tracks its own
            // elapsed time.
            var time = 0f;
            while (time < duration)
            {
                // Raw progress is time / duration, mapped through the curve between 0 and 1; for
                // example, with duration 2 and time 0.5 the raw progress handed to the curve is
                // 0.25.
                callback(EasingCurve.GetValue(easeType, 0, 1, time / duration));
                yield return null;
                // Time is advanced only after the yield, so the first callback always sees raw
                // progress 0. Time.deltaTime is scaled by Time.timeScale, so a time scale of 0
                // stalls the tween.
                time += Time.deltaTime;
            }
            // The loop exits once time reaches duration, often before any callback has seen the
            // end; for example, the last in-loop call might be at 1.98 of 2. This call passes 1
            // directly, without going through the curve, so the final state lands exactly on the
            // endpoint.
            callback(1);
        }

        [Obsolete]
        public static IEnumerator Run(TweenerCallback callback, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.Run(callback, duration, easeType, 0f);
        }

        /// <summary>
        /// Under StartCoroutine, a yielded IEnumerator runs as a nested coroutine to completion
        /// before resuming, so other starts only after enumerator ends. When this enumerator is
        /// instead advanced by hand, as inside Meanwhile or Parallel, the two enumerators come out
        /// as Current values and are not stepped here.
        /// </summary>
        [Obsolete]
        public static IEnumerator Append(this IEnumerator enumerator, IEnumerator other)
        {
            yield return enumerator;
            yield return other;
        }

        /// <summary>
        /// The action runs once, right after enumerator completes; nothing is yielded afterwards,
        /// so the coroutine ends on the same frame as the action.
        /// </summary>
        [Obsolete]
        public static IEnumerator Append(this IEnumerator enumerator, Action other)
        {
            yield return enumerator;
            other();
        }

        /// <summary>
        /// The instruction, such as WaitForSeconds, is waited on only after enumerator has
        /// completed.
        /// </summary>
        [Obsolete]
        public static IEnumerator Append(this IEnumerator enumerator, YieldInstruction other)
        {
            yield return enumerator;
            yield return other;
        }

        /// <summary>
        /// Each step of enumerator is followed by one step of other. A null step of other adds no
        /// frame, while a non-null one (a wait or a nested enumerator) is yielded and so delays the
        /// main sequence. After enumerator ends, the rest of other is yielded step by step, nulls
        /// included, so other still runs to its end.
        /// </summary>
        [Obsolete]
        public static IEnumerator Meanwhile(this IEnumerator enumerator, IEnumerator other)
        {
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
                if (other.MoveNext() && other.Current != null)
                    yield return other.Current;
            }
            while (other.MoveNext())
            {
                yield return other.Current;
            }
        }

        [Obsolete]
        public static IEnumerator Meanwhile(this IEnumerator enumerator, Action other)
        {
            // The action runs after each resume of enumerator, so a tween that yields N times
            // triggers it N times. It is not called before the first step, and never if enumerator
            // yields nothing.
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
                other();
            }
        }

        /// <summary>
        /// Both enumerators are advanced on every pass, and the loop continues until neither moves.
        /// A finished iterator-method enumerator keeps returning false from MoveNext, so the
        /// shorter one simply idles.
        /// </summary>
        [Obsolete]
        public static IEnumerator Parallel(this IEnumerator enumerator, IEnumerator other)
        {
            var moveNext = true;
            while (moveNext)
            {
                moveNext = enumerator.MoveNext();
                var otherMoveNext = other.MoveNext();
                if (moveNext)
                    yield return enumerator.Current;
                // While enumerator is still running, a null step of other shares enumerator's
                // frame. Once enumerator has ended, other's nulls are yielded themselves, so other
                // keeps one step per frame. For example, with a 3-step and a 5-step null-yielding
                // pair, passes 1 to 3 yield enumerator's nulls, passes 4 and 5 yield other's, and
                // pass 6 yields nothing and ends the loop.
                if (otherMoveNext && (other.Current != null || !moveNext))
                    yield return other.Current;
                // moveNext first records only enumerator's result; here it widens to "either
                // moved" to decide whether to loop again.
                moveNext = otherMoveNext || moveNext;
            }
        }

        /// <summary>
        /// Waits delay seconds of scaled time, then runs the action; nothing happens until the
        /// enumerator is started.
        /// </summary>
        [Obsolete]
        public static IEnumerator Yield(this MonoBehaviour behaviour, float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        /// <summary>
        /// Starts the delayed action on behaviour immediately. The returned Coroutine handle can be
        /// given to StopCoroutine to cancel the action before it runs.
        /// </summary>
        [Obsolete]
        public static Coroutine YieldAndRun(this MonoBehaviour behaviour, float delay, Action action)
        {
            return Tweener.Yield(behaviour, delay, action).RunOn(behaviour);
        }

        [Obsolete]
        public static Coroutine RunOn(this IEnumerator enumerator, MonoBehaviour behaviour)
        {
            // The coroutine belongs to behaviour, and Unity stops it if that GameObject is
            // deactivated or destroyed.
            return behaviour.StartCoroutine(enumerator);
        }

        /// <summary>
        /// from and to are fixed when this is called, and the closure writes the transform on every
        /// frame, overwriting any other code that moves it meanwhile. LerpUnclamped lets eased
        /// values outside 0 to 1 overshoot the endpoints rather than clamp at them.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenLocalPosition(this Transform transform, Vector3 from, Vector3 to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                transform.localPosition = Vector3.LerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalPosition(this Transform transform, Vector3 from, Vector3 to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalPosition(transform, from, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenLocalPositionTo(this Transform transform, Vector3 to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // transform.localPosition is read now, when this method is called, not when the
            // enumerator first runs. With a delay, or when chained after another tween that moves
            // the object, the first frame returns the object to this snapshot.
            return Tweener.TweenLocalPosition(transform, transform.localPosition, to, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalPositionTo(this Transform transform, Vector3 to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalPositionTo(transform, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenLocalPositionAdd(this Transform transform, Vector3 add, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Both endpoints are snapshotted now; for example, a localPosition of (1,0,0) with add
            // (0,2,0) tweens to (1,2,0).
            return Tweener.TweenLocalPosition(transform, transform.localPosition, transform.localPosition + add, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalPositionAdd(this Transform transform, Vector3 add, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalPositionAdd(transform, add, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenPosition(this Transform transform, Vector3 from, Vector3 to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                // Writes world-space position, whereas TweenLocalPosition writes position relative
                // to the parent.
                transform.position = Vector3.LerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenPosition(this Transform transform, Vector3 from, Vector3 to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenPosition(transform, from, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenPositionTo(this Transform transform, Vector3 to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenPosition(transform, transform.position, to, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenPositionTo(this Transform transform, Vector3 to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenPositionTo(transform, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenPositionAdd(this Transform transform, Vector3 add, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenPosition(transform, transform.position, transform.position + add, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenPositionAdd(this Transform transform, Vector3 add, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenPositionAdd(transform, add, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenLocalScale(this Transform transform, Vector3 from, Vector3 to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                // Scale is always tweened as localScale, including in the world-space
                // TweenTransform family.
                transform.localScale = Vector3.LerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalScale(this Transform transform, Vector3 from, Vector3 to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalScale(transform, from, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenLocalScaleTo(this Transform transform, Vector3 to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenLocalScale(transform, transform.localScale, to, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalScaleTo(this Transform transform, Vector3 to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalScaleTo(transform, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenRotation(this Transform transform, Quaternion from, Quaternion to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                // SlerpUnclamped follows the shorter great arc, and progress beyond 0 to 1 rotates
                // past the endpoints.
                transform.rotation = Quaternion.SlerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalRotation(this Transform transform, Quaternion from, Quaternion to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                transform.localRotation = Quaternion.SlerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalRotation(this Transform transform, Quaternion from, Quaternion to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalRotation(transform, from, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenLocalRotationTo(this Transform transform, Quaternion to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenLocalRotation(transform, transform.localRotation, to, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalRotationTo(this Transform transform, Quaternion to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalRotationTo(transform, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenLocalRotationAdd(this Transform transform, Quaternion add, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // localRotation * add applies add about the object's own axes after its current
            // rotation; for example, add = Quaternion.Euler(0, 90, 0) turns it 90 degrees about
            // its local up axis.
            return Tweener.TweenLocalRotation(transform, transform.localRotation, transform.localRotation * add, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalRotationAdd(this Transform transform, Quaternion add, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenLocalRotationAdd(transform, add, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenRotation(this Transform transform, Quaternion from, Quaternion to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenRotation(transform, from, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenRotationTo(this Transform transform, Quaternion to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenRotation(transform, transform.rotation, to, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenRotationTo(this Transform transform, Quaternion to, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenRotationTo(transform, to, duration, easeType, 0f);
        }

        [Obsolete]
        public static IEnumerator TweenRotationAdd(this Transform transform, Quaternion add, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Even with world rotation, right-multiplying by add turns the object about its own
            // axes, not the world axes.
            return Tweener.TweenRotation(transform, transform.rotation, transform.rotation * add, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenRotationAdd(this Transform transform, Quaternion add, float duration, EasingCurve.EaseType easeType)
        {
            return Tweener.TweenRotationAdd(transform, add, duration, easeType, 0f);
        }

        /// <summary>
        /// Position and rotation are in world space and scale is local, and all three share one
        /// eased value per frame, so they stay in step.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenTransform(this Transform transform, Vector3 positionFrom, Vector3 positionTo, Quaternion rotationFrom, Quaternion rotationTo, Vector3 scaleFrom, Vector3 scaleTo, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                transform.position = Vector3.LerpUnclamped(positionFrom, positionTo, value);
                transform.rotation = Quaternion.SlerpUnclamped(rotationFrom, rotationTo, value);
                transform.localScale = Vector3.LerpUnclamped(scaleFrom, scaleTo, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalTransform(this Transform transform, Vector3 positionFrom, Vector3 positionTo, Quaternion rotationFrom, Quaternion rotationTo, Vector3 scaleFrom, Vector3 scaleTo, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.Run((value) =>
            {
                transform.localPosition = Vector3.LerpUnclamped(positionFrom, positionTo, value);
                transform.localRotation = Quaternion.SlerpUnclamped(rotationFrom, rotationTo, value);
                transform.localScale = Vector3.LerpUnclamped(scaleFrom, scaleTo, value);
            }, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenTransformTo(this Transform transform, Vector3 position, Quaternion rotation, Vector3 scale, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // All three starting values are snapshotted when this is called.
            return Tweener.TweenTransform(transform, transform.position, position, transform.rotation, rotation, transform.localScale, scale, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalTransformTo(this Transform transform, Vector3 position, Quaternion rotation, Vector3 scale, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenLocalTransform(transform, transform.localPosition, position, transform.localRotation, rotation, transform.localScale, scale, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenTransformAdd(this Transform transform, Vector3 positionAdd, Quaternion rotationAdd, Vector3 scaleAdd, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Position and scale are added, while rotation is composed by multiplication. So
            // scaleAdd (1,0,0) on a localScale of (1,1,1) ends at (2,1,1), and rotationAdd must be
            // Quaternion.identity, not a zero quaternion, to leave rotation unchanged.
            return Tweener.TweenTransform(transform, transform.position, transform.position + positionAdd, transform.rotation, transform.rotation * rotationAdd, transform.localScale, transform.localScale + scaleAdd, duration, easeType, delay);
        }

        [Obsolete]
        public static IEnumerator TweenLocalTransformAdd(this Transform transform, Vector3 positionAdd, Quaternion rotationAdd, Vector3 scaleAdd, float duration, EasingCurve.EaseType easeType, float delay)
        {
            return Tweener.TweenLocalTransform(transform, transform.localPosition, transform.localPosition + positionAdd, transform.localRotation, transform.localRotation * rotationAdd, transform.localScale, transform.localScale + scaleAdd, duration, easeType, delay);
        }
    }
}
