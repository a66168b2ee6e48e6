/*
 * Moves a RectTransform's localPosition, either between two fixed points or by an offset added to
 * where it is when each run begins. While the object is selected in the editor, the path is drawn
 * as a gizmo.
 */
using System;
using UnityEngine;

namespace Ixvalin.Tween.UI
{
    [Obsolete]
    public class UITweenPosition : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [SerializeField]
        protected Vector3 from;
        [SerializeField]
        protected Vector3 to;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target)
            {
                // Both endpoints start at the current position, so the default tween does nothing.
                from = target.localPosition;
                to = target.localPosition;
            }
        }

        protected override void OnUpdateTween(float percent)
        {
            target.localPosition = Vector3.LerpUnclamped(from, to, percent);
        }

        protected virtual void OnDrawGizmosSelected()
        {
            // Drawn only outside play mode. from and to are relative to the parent, so
            // parent.TransformPoint converts them to world space for drawing; the line is yellow
            // when autoTween is None and red otherwise.
            if (target && !Application.isPlaying)
            {
                Gizmos.color = autoTween == AutoTween.None ? Color.yellow : Color.red;
                Gizmos.DrawLine(target.parent.TransformPoint(from), target.parent.TransformPoint(to));
            }
        }
    }

    [Obsolete]
    public class UITweenPositionAdd : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [SerializeField]
        protected Vector3 add;

        protected Vector3 from;
        protected Vector3 to;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
        }

        protected override void OnBeginTween()
        {
            from = target.localPosition;
            // Snapshotted on every run, so repeated runs step again; for example, starting at
            // (0,0,0) with add (100,0,0), the first run ends at (100,0,0) and the second at
            // (200,0,0).
            to = from + add;
        }

        protected override void OnUpdateTween(float percent)
        {
            target.localPosition = Vector3.LerpUnclamped(from, to, percent);
        }

        protected virtual void OnDrawGizmosSelected()
        {
            if (target && !Application.isPlaying)
            {
                Gizmos.color = autoTween == AutoTween.None ? Color.yellow : Color.red;
                // The preview starts at the current localPosition, which matches a run started at
                // this moment.
                Gizmos.DrawLine(target.parent.TransformPoint(target.localPosition), target.parent.TransformPoint(target.localPosition + add));
            }
        }
    }
}
