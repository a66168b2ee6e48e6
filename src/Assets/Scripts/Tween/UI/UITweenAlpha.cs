/*
 * Fades a RectTransform and its children by tweening the alpha of a CanvasGroup on the target.
 * There are three variants: fixed from and to, current alpha plus an offset, and current alpha to
 * a fixed value. Each one looks for a CanvasGroup on the target in Start and adds one if none
 * exists, noting this in generated so that OnDestroy removes only a group it created. The Add and
 * To variants read their start alpha in OnBeginTween, so each run starts from whatever the alpha
 * is at that moment.
 */
using System;
using UnityEngine;

namespace Ixvalin.Tween.UI
{
    [Obsolete]
    public class UITweenAlpha : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [Range(0, 1)]
        [SerializeField]
        protected float from;
        [Range(0, 1)]
        [SerializeField]
        protected float to;
        /// <summary>
        /// When set, the end of each tween switches input on or off depending on whether the group
        /// is still visible.
        /// </summary>
        [SerializeField]
        protected bool blockInvisible;

        protected CanvasGroup group;
        /// <summary>
        /// True only when this component added the CanvasGroup itself.
        /// </summary>
        protected bool generated;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            // Defaults to the component's own RectTransform and, when there is one, to a fade-in
            // from 0 to 1.
            target = GetComponent<RectTransform>();
            if (target)
            {
                from = 0;
                to = 1;
            }
        }

        protected override void Start()
        {
            // Without a target, base.Start is not called at all.
            if (!target)
                return;

            // group is resolved before base.Start is called.
            group = target.GetComponent<CanvasGroup>();
            if (!group)
            {
                group = target.gameObject.AddComponent<CanvasGroup>();
                generated = true;
            }

            base.Start();
        }

        protected override void OnUpdateTween(float percent)
        {
            // For example, from 0.2 and to 1 at percent 0.5 give alpha 0.6.
            group.alpha = Mathf.LerpUnclamped(from, to, percent);
        }

        protected override void OnEndTween()
        {
            if (blockInvisible)
            {
                // At alpha 0 the group neither reacts to nor blocks clicks, so a faded-out panel
                // does not swallow input; any alpha above 0 turns both back on. When
                // blockInvisible is off, these flags are left as they are.
                group.interactable = group.alpha > 0;
                group.blocksRaycasts = group.alpha > 0;
            }
        }

        protected override void OnDestroy()
        {
            // A CanvasGroup that was already on the target is left alone; only one this component
            // added is destroyed.
            if (generated)
            {
                Destroy(group);
                group = null;
                generated = false;
            }
        }
    }

    [Obsolete]
    public class UITweenAlphaAdd : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [Range(0, 1)]
        [SerializeField]
        protected float add;
        [SerializeField]
        protected bool blockInvisible;

        protected float from;
        protected float to;
        protected CanvasGroup group;
        protected bool generated;

        /// <summary>
        /// Besides the base checks, a target must be assigned and not destroyed.
        /// </summary>
        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
        }

        protected override void Start()
        {
            if (!target)
                return;

            group = target.GetComponent<CanvasGroup>();
            if (!group)
            {
                group = target.gameObject.AddComponent<CanvasGroup>();
                generated = true;
            }

            base.Start();
        }

        protected override void OnBeginTween()
        {
            // Snapshotted on every run, so repeated runs keep stacking; for example, alpha 0.3
            // with add 0.5 targets 0.8, and the next run targets 1.3.
            from = group.alpha;
            to = from + add;
        }

        protected override void OnUpdateTween(float percent)
        {
            group.alpha = Mathf.LerpUnclamped(from, to, percent);
        }

        protected override void OnEndTween()
        {
            if (blockInvisible)
            {
                group.interactable = group.alpha > 0;
                group.blocksRaycasts = group.alpha > 0;
            }
        }

        protected override void OnDestroy()
        {
            if (generated)
            {
                Destroy(group);
                group = null;
                generated = false;
            }
        }
    }

    [Obsolete]
    public class UITweenAlphaTo : TweenBase
    {
        [SerializeField]
        protected RectTransform target;
        [Range(0, 1)]
        [SerializeField]
        protected float to;
        [SerializeField]
        protected bool blockInvisible;

        protected float from;
        protected CanvasGroup group;
        protected bool generated;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target)
                to = 1;
        }

        protected override void Start()
        {
            if (!target)
                return;

            group = target.GetComponent<CanvasGroup>();
            if (!group)
            {
                group = target.gameObject.AddComponent<CanvasGroup>();
                generated = true;
            }

            base.Start();
        }

        protected override void OnBeginTween()
        {
            // The start alpha is read on every run, so each fade begins from the current alpha.
            from = group.alpha;
        }

        protected override void OnUpdateTween(float percent)
        {
            group.alpha = Mathf.LerpUnclamped(from, to, percent);
        }

        protected override void OnEndTween()
        {
            if (blockInvisible)
            {
                group.interactable = group.alpha > 0;
                group.blocksRaycasts = group.alpha > 0;
            }
        }

        protected override void OnDestroy()
        {
            if (generated)
            {
                Destroy(group);
                group = null;
                generated = false;
            }
        }
    }
}
