/*
 * Slides a RectTransform between positions that UITweener.EdgeToPosition derives from edge
 * alignments against a dock RectTransform. Both variants work out their world-space endpoints in
 * OnBeginTween, so each run reflects the current layout of target and dock, and then lerp
 * target.position between them.
 */
using System;
using UnityEngine;

namespace Ixvalin.Tween.UI
{
    [Obsolete]
    public class UITweenEdge : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [SerializeField]
        protected RectTransform dock;
        [SerializeField]
        protected EdgeAlignment from;
        [SerializeField]
        protected EdgeAlignment to;

        private Vector3 _fromPosition;
        private Vector3 _toPosition;

        protected override bool IsValid => base.IsValid && target && dock;

        protected override void Reset()
        {
            // Defaults to the component's own RectTransform, and to the parent's RectTransform as
            // dock when there is a parent.
            target = GetComponent<RectTransform>();
            if (target && target.parent)
                dock = target.parent.GetComponent<RectTransform>();
        }

        protected override void OnBeginTween()
        {
            // Both endpoints are recomputed at the start of every run, so changes to dock's size
            // or placement between runs are picked up.
            _fromPosition = UITweener.EdgeToPosition(target, dock, from, 0f);
            _toPosition = UITweener.EdgeToPosition(target, dock, to, 0f);
        }

        protected override void OnUpdateTween(float percent)
        {
            // Writes world-space position, unlike UITweenPosition, which writes localPosition.
            target.position = Vector3.LerpUnclamped(_fromPosition, _toPosition, percent);
        }
    }

    [Obsolete]
    public class UITweenEdgeTo : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [SerializeField]
        protected RectTransform dock;
        [SerializeField]
        protected EdgeAlignment to;

        private Vector3 _fromPosition;
        private Vector3 _toPosition;

        protected override bool IsValid => base.IsValid && target && dock;

        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target && target.parent)
                dock = target.parent.GetComponent<RectTransform>();
        }

        protected override void OnBeginTween()
        {
            // Starts from wherever target currently sits in world space.
            _fromPosition = target.position;
            _toPosition = UITweener.EdgeToPosition(target, dock, to, 0f);
        }

        protected override void OnUpdateTween(float percent)
        {
            target.position = Vector3.LerpUnclamped(_fromPosition, _toPosition, percent);
        }
    }
}
