/*
 * A slide-out content panel docked beside a Dock view. Showing slides the panel to the dock's left
 * edge and hides the dock. Hiding slides the panel's left edge onto the dock's right edge, and the
 * dock shows again when that tween ends. The GestureArea catches taps only while the panel is
 * hidden, and either a tap or a non-rightward swipe shows the panel.
 */
using IxbeNix.Tween;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	public class Content : UISwipeView
	{
		[SerializeField]
		Dock _dock;

		protected override void Start ()
		{
			base.Start();

			// The gesture area gets its own CanvasGroup with ignoreParentGroups set, so parent
			// groups' settings do not apply to it.
			GestureArea.gameObject.AddComponent<CanvasGroup> ().ignoreParentGroups = true;
			TapGesture tap = GestureArea.gameObject.AddComponent<TapGesture> ();
			tap.Tapped += OnTapped;
			GestureArea.raycastTarget = false;
		}

		protected override void OnSwipe (bool inBoundary, bool right)
		{
			// Only non-rightward swipes show the panel; rightward swipes are left to other views.
			if (!right) {
				Show ();
			}
		}

		protected override UIView.AlphaType AlphaTransition 
		{
			get { return UIView.AlphaType.Ignore; }
		}

		protected override UIView.BlockRaycastType BlockRaycasts 
		{
			get { return UIView.BlockRaycastType.AfterShowAfterHide; }
		}

		protected override void OnShow (float duration, EasingCurve.EaseType easeType)
		{
			base.OnShow (duration, easeType);

			if (_dock != null) {
				_dock.Hide ();
				FlexiTween.TweenAlignmentTo (RectTransform, FlexiTween.HorizontalAlignment.LeftOnLeft).SetParent (_dock.GetComponent<RectTransform> ()).SetDuration (duration).SetEase (easeType).StartWith (this);
			}

			if (GestureArea) {
				GestureArea.raycastTarget = false;
			}
		}

		protected override void OnHide (float duration, EasingCurve.EaseType easeType)
		{
			base.OnHide (duration, easeType);

			StopAllCoroutines ();

			if (_dock != null) {
				// The dock shows only once the panel has finished sliding out.
				FlexiTween.TweenAlignmentTo (RectTransform, FlexiTween.HorizontalAlignment.LeftOnRight).SetParent (_dock.GetComponent<RectTransform> ()).SetOffset (-2f).SetDuration (duration).SetEase (easeType).AddEnd (delegate(FlexiTween.Tweenable obj) {
					_dock.Show ();
				}).StartWith (this);
			}

			if (GestureArea) {
				GestureArea.raycastTarget = true;
			}
		}

		void OnTapped(object sender, System.EventArgs eventArgs)
		{
			Show ();
		}
	}
}
