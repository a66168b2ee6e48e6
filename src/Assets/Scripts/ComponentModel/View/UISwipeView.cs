/*
 * Turns horizontal flicks on a transparent gesture surface into OnSwipe calls. A press records
 * whether the touch began within BoundaryDelta of the left edge, in normalized screen x. The flick
 * that follows reports that flag along with its direction, so the press must be handled before the
 * flick for the flag to be current. The generic subclass takes its view model from the same
 * GameObject and binds its properties.
 */
using System;
using Ixvalin.ComponentModel.Observable;
using IxbeNix.Tween;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
    public abstract class UISwipeView : UIView
    {
        /// <summary>
        /// Written by OnPressed and read by OnFlicked; it keeps the value from the most recent
        /// press.
        /// </summary>
        private bool _startAtBoundary;

        protected override void Start()
        {
            base.Start();

            // If no gesture area is provided, create one.
            if(!GestureArea)
            {
                // The new child is stretched over its parent by anchors 0 to 1 and a zero
                // sizeDelta. It becomes the first sibling so it sits behind the view's other
                // children. It is colored clear but stays a raycast target, so it still receives
                // touches.
                GestureArea = new GameObject("GestureArea", typeof (RectTransform), typeof (CanvasRenderer))
                    .AddComponent<Image>();

                GestureArea.color = Color.clear;
                GestureArea.raycastTarget = true;
                GestureArea.transform.SetParent(transform, false);
                GestureArea.transform.SetAsFirstSibling();
                GestureArea.rectTransform.anchorMin = Vector2.zero;
                GestureArea.rectTransform.anchorMax = Vector2.one;
                GestureArea.rectTransform.sizeDelta = Vector2.zero;
            }

            // Start adds a new pair of gestures to the area on each run; the handlers receive the
            // gesture as sender.
            var flick = GestureArea.gameObject.AddComponent<FlickGesture>();
            flick.Direction = FlickGesture.GestureDirection.Horizontal;
            flick.MovementThreshold = .2f;
            flick.FlickTime = .1f;
            flick.MinDistance = .1f;
            flick.Flicked += OnFlicked;

            var press = GestureArea.gameObject.AddComponent<PressGesture>();
            press.Pressed += OnPressed;
        }

        protected abstract void OnSwipe(bool inBoundary, bool right);

        /// <summary>
        /// Null until Start creates a surface, unless a subclass overrides the getter.
        /// </summary>
        protected virtual Graphic GestureArea { get; private set; }

        protected virtual float BoundaryDelta
        {
            get { return .1f; }
        }

        private void OnFlicked(object sender, EventArgs eventArgs)
        {
            var flickGesture = (FlickGesture) sender;
            // A positive horizontal flick component counts as right; zero or negative counts as
            // left.
            OnSwipe(_startAtBoundary, flickGesture.ScreenFlickVector.x > 0);
        }

        private void OnPressed(object sender, EventArgs eventArgs)
        {
            var pressGesture = (PressGesture) sender;
            // Example: with BoundaryDelta 0.1, a press at x 0.05 sets the flag and one at 0.5
            // clears it; only the left edge is checked.
            _startAtBoundary = pressGesture.NormalizedScreenPosition.x < BoundaryDelta;
        }
    }

    [RequireComponent(typeof(ViewModel))]
    public abstract class UISwipeView<TViewModel> : UISwipeView, IContextProvider<TViewModel>
        where TViewModel : ViewModel
    {
        public TViewModel Context { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Context = GetComponent<TViewModel>();
            // RequireComponent guarantees some ViewModel but not TViewModel, so Context can be
            // null and binding is then skipped.
            if(Context)
            {
                PropertyDispatcher.BindProperties<TViewModel>(this, BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
            }
        }
    }
}
