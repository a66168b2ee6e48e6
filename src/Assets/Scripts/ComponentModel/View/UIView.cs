/*
 * Base for canvas views that show and hide by driving a CanvasGroup's alpha and blocksRaycasts.
 * Show, Hide, Toggle and the four slide variants call OnShow or OnHide only when visibility
 * actually changes, then update the IsVisible flag. OnShow and OnHide read two flag enums from
 * overridable properties. These decide whether alpha tweens or jumps, and whether raycast blocking
 * changes before or after the transition. Awake caches components and derives the initial flag
 * from the authored alpha, and Start then applies that state with zero duration.
 */
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Messages.Request;
using IxbeNix.Tween;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer), typeof(CanvasGroup))]
    public abstract class UIView : View
    {
        /// <summary>
        /// Each combined value pairs one show flag (bits 1 to 3) with one hide flag (bits 4 to 6),
        /// for example TransitionInTransitionOut = 2 | 16 = 18. OnShow and OnHide test the flags in
        /// a fixed order, so only the first matching show flag and the first matching hide flag
        /// take effect.
        /// </summary>
        protected enum AlphaType
        {
            Ignore = 0,

            TransitionInTransitionOut = TransitionIn | TransitionOut,

            TransitionInDirectBeforeHide = TransitionIn | DirectBeforeHide,

            TransitionInDirectAfterHide = TransitionIn | DirectAfterHide,

            DirectBeforeShowTransitionOut = DirectBeforeShow | TransitionOut,

            DirectBeforeShowDirectBeforeHide = DirectBeforeShow | DirectBeforeHide,

            DirectBeforeShowDirectAfterHide = DirectBeforeShow | DirectAfterHide,

            DirectAfterShowTransitionOut = DirectAfterShow | TransitionOut,

            DirectAfterShowDirectBeforeHide = DirectAfterShow | DirectBeforeHide,

            DirectAfterShowDirectAfterHide = DirectAfterShow | DirectAfterHide,

            // ReSharper disable UnusedMember.Local
            TransitionIn = 1 << 1,
            TransitionOut = 1 << 4,
            DirectBeforeShow = 1 << 2,
            DirectAfterShow = 1 << 3,
            DirectBeforeHide = 1 << 5,
            DirectAfterHide = 1 << 6
            // ReSharper restore UnusedMember.Local
        }

        /// <summary>
        /// Same scheme as AlphaType: BeforeShowAfterHide = 2 | 8 would be wrong, it is 2 | 16 = 18,
        /// one show bit plus one hide bit.
        /// </summary>
        protected enum BlockRaycastType
        {
            Ignore = 0,
            BeforeShowBeforeHide = BeforeShow | BeforeHide,
            BeforeShowAfterHide = BeforeShow | AfterHide,
            AfterShowBeforeHide = AfterShow | BeforeHide,
            AfterShowAfterHide = AfterShow | AfterHide,

            // ReSharper disable UnusedMember.Local
            BeforeShow = 1 << 1,
            AfterShow = 1 << 2,
            BeforeHide = 1 << 3,
            AfterHide = 1 << 4
            // ReSharper restore UnusedMember.Local
        }

        /// <summary>
        /// Raw visibility flag; IsVisible additionally requires the group's alpha to be above zero.
        /// </summary>
        private bool _isVisible;

        [Configurable("interface.transition.in.duration")]
        protected float showDuration;
        [Configurable("interface.transition.in.ease")]
        protected EasingCurve.EaseType showEase;

        [Configurable("interface.transition.out.duration")]
        protected float hideDuration;
        [Configurable("interface.transition.out.ease")]
        protected EasingCurve.EaseType hideEase;

        protected CanvasGroup Group { get; private set; }

        protected Canvas Canvas { get; private set; }

        protected RectTransform RectTransform { get; private set; }

        protected Rect Rect
        {
            get { return RectTransform.rect; }
        }

        public bool IsVisible
        {
            get
            {
                // Alpha at zero reports hidden even while the flag is set, for example right after
                // Show while a fade-in starting from 0 has not yet ticked; a second Show at that
                // moment runs OnShow again.
                return _isVisible && Group.alpha > 0;
            }

            private set
            {
                if(_isVisible == value)
                {
                    return;
                }

                _isVisible = value;

                // When hiding, blocking is dropped at once unless the type includes AfterHide; in
                // that case OnHide's delayed run clears it after the hide duration.
                if(!value && (BlockRaycasts & BlockRaycastType.AfterHide) != BlockRaycastType.AfterHide)
                {
                    Group.blocksRaycasts = false;
                }
            }
        }

        /// <summary>
        /// Default: start blocking raycasts as soon as a show begins, and stop only after the hide
        /// duration has passed.
        /// </summary>
        protected virtual BlockRaycastType BlockRaycasts
        {
            get { return BlockRaycastType.BeforeShowAfterHide; }
        }

        protected virtual AlphaType AlphaTransition
        {
            // Default: fade alpha in on show and out on hide.
            get { return AlphaType.TransitionInTransitionOut; }
        }

        protected override void Awake()
        {
            base.Awake();

            Group = GetComponent<CanvasGroup>();
            RectTransform = GetComponent<RectTransform>();
            // The Canvas is taken from the hierarchy root and is null if the root has none.
            Canvas = RectTransform.root.GetComponent<Canvas>();

            // The starting visibility comes from the alpha authored on the CanvasGroup.
            _isVisible = Group.alpha > 0;
            if(!_isVisible)
            {
                Group.blocksRaycasts = false;
            }
        }

        protected virtual void Start()
        {
            // A zero duration applies the authored state without visible animation, through the
            // same code paths as a normal transition.
            if(IsVisible)
            {
                OnShow(0, showEase);
            }
            else
            {
                OnHide(0, hideEase);
            }
        }

        public void Show()
        {
            if(!IsVisible)
            {
                OnShow(showDuration, showEase);
            }

            // The flag is set even when no transition ran, keeping it consistent after repeated
            // calls.
            IsVisible = true;
        }

        public void Hide()
        {
            if(IsVisible)
            {
                OnHide(hideDuration, hideEase);
            }

            IsVisible = false;
        }

        public void Toggle()
        {
            if(IsVisible)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void LeftIn()
        {
            if(!IsVisible)
            {
                OnShow(showDuration, showEase);

                // Slides in from the left: the panel starts with its right edge on the parent's
                // left edge and ends left-aligned, alongside OnShow's fade.
                FlexiTween.TweenAlignment(RectTransform, FlexiTween.HorizontalAlignment.RightOnLeft,
                    FlexiTween.HorizontalAlignment.LeftOnLeft)
                    .SetDuration(showDuration)
                    .SetEase(showEase)
                    .StartWith(this);
            }

            IsVisible = true;
        }

        public void RightIn()
        {
            if(!IsVisible)
            {
                OnShow(showDuration, showEase);

                // Slides in from the right: the panel starts with its left edge on the parent's
                // right edge.
                FlexiTween.TweenAlignment(RectTransform, FlexiTween.HorizontalAlignment.LeftOnRight,
                    FlexiTween.HorizontalAlignment.LeftOnLeft)
                    .SetDuration(showDuration)
                    .SetEase(showEase)
                    .StartWith(this);
            }

            IsVisible = true;
        }

        public void LeftOut()
        {
            if(IsVisible)
            {
                OnHide(hideDuration, hideEase);

                // Slides out to the left until the panel's right edge meets the parent's left
                // edge.
                FlexiTween.TweenAlignmentTo(RectTransform, FlexiTween.HorizontalAlignment.RightOnLeft)
                    .SetDuration(hideDuration)
                    .SetEase(hideEase)
                    .StartWith(this);
            }

            IsVisible = false;
        }

        public void RightOut()
        {
            if(IsVisible)
            {
                OnHide(hideDuration, hideEase);

                // Slides out to the right until the panel's left edge meets the parent's right
                // edge.
                FlexiTween.TweenAlignmentTo(RectTransform, FlexiTween.HorizontalAlignment.LeftOnRight)
                    .SetDuration(hideDuration)
                    .SetEase(hideEase)
                    .StartWith(this);
            }

            IsVisible = false;
        }

        protected virtual void OnShow(float duration, EasingCurve.EaseType easeType)
        {
            // StopAllCoroutines stops every coroutine on this behaviour, including any a subclass
            // started.
            StopAllCoroutines();

            if((BlockRaycasts & BlockRaycastType.BeforeShow) == BlockRaycastType.BeforeShow)
            {
                Group.blocksRaycasts = true;
            }
            else if((BlockRaycasts & BlockRaycastType.AfterShow) == BlockRaycastType.AfterShow)
            {
                // When blocking starts after the show, a FlexiTween run delayed by the show
                // duration sets it.
                FlexiTween.Run(a => Group.blocksRaycasts = true)
                    .SetFrameTick(1)
                    .SetCallCounter(1)
                    .SetDelay(duration)
                    .StartWith(this);
            }

            // The else-if chain lets only the first matching show flag act.
            if((AlphaTransition & AlphaType.TransitionIn) == AlphaType.TransitionIn)
            {
                FlexiTween.TweenAlphaTo(Group, 1)
                    .SetDuration(duration)
                    .SetEase(easeType)
                    .StartWith(this);
            }
            else if((AlphaTransition & AlphaType.DirectBeforeShow) == AlphaType.DirectBeforeShow)
            {
                Group.alpha = 1;
            }
            else if((AlphaTransition & AlphaType.DirectAfterShow) == AlphaType.DirectAfterShow)
            {
                FlexiTween.Run(a => Group.alpha = 1)
                    .SetFrameTick(1)
                    .SetCallCounter(1)
                    .SetDelay(duration)
                    .StartWith(this);
            }
        }

        /// <summary>
        /// Mirror of OnShow for hiding: it targets alpha 0 and clears raycast blocking.
        /// </summary>
        protected virtual void OnHide(float duration, EasingCurve.EaseType easeType)
        {
            StopAllCoroutines();

            if((BlockRaycasts & BlockRaycastType.BeforeHide) == BlockRaycastType.BeforeHide)
            {
                Group.blocksRaycasts = false;
            }
            else if((BlockRaycasts & BlockRaycastType.AfterHide) == BlockRaycastType.AfterHide)
            {
                // A FlexiTween run delayed by the hide duration clears blocking when it comes
                // after the hide.
                FlexiTween.Run(a => Group.blocksRaycasts = false)
                    .SetFrameTick(1)
                    .SetCallCounter(1)
                    .SetDelay(duration)
                    .StartWith(this);
            }

            // The else-if chain lets only the first matching hide flag act.
            if((AlphaTransition & AlphaType.TransitionOut) == AlphaType.TransitionOut)
            {
                FlexiTween.TweenAlphaTo(Group, 0)
                    .SetDuration(duration)
                    .SetEase(easeType)
                    .StartWith(this);
            }
            else if((AlphaTransition & AlphaType.DirectBeforeHide) == AlphaType.DirectBeforeHide)
            {
                Group.alpha = 0;
            }
            else if((AlphaTransition & AlphaType.DirectAfterHide) == AlphaType.DirectAfterHide)
            {
                FlexiTween.Run(a => Group.alpha = 0)
                    .SetFrameTick(1)
                    .SetCallCounter(1)
                    .SetDelay(duration)
                    .StartWith(this);
            }
        }
    }
}
