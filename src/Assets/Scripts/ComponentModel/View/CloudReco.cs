/*
 * Places a world-space loading indicator on the current trackable while its target loads, and
 * removes it once the target is loaded, destroyed or in error. The indicator prefab is loaded
 * asynchronously from Resources under the configured style name. _loading holds the single live
 * instance from creation until HideIndicator.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.Configuration;
using System.Collections;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(CloudRecoViewModel))]
	public sealed class CloudReco : View<CloudRecoViewModel> 
	{
		GameObject _loading;

		[Configurable("interface.loading.style")]
		string _style;

		[PropertyChangedCallback("TargetState")]
		IEnumerator OnTargetStateChanged ()
		{
			if (!Context.CurrentTrackable) { yield break; }

			switch (Context.TargetState) {
			case TargetState.Loading:
				// An existing indicator stops a repeated Loading from creating a second one.
				if (_loading) { yield break; }
				var request = Resources.LoadAsync<GameObject> ("Views/" + _style);
				yield return request;
				// The trackable may be gone after the async load; in that case nothing is created.
				if (request.asset is GameObject && Context.CurrentTrackable) {
					_loading = Instantiate ((GameObject) request.asset);
					if (_loading) {
						var viewmodel = _loading.GetComponent<SceneViewModel> ();
						if (viewmodel) {
							_loading.transform.SetParent (Context.CurrentTrackable.transform, false);
							// Placement only happens when the prefab has a SceneViewModel: a
							// 1/1000 scale and a 90 degree turn about X lay the canvas on the
							// target.
							_loading.transform.localScale = Vector3.one / 1000f;
							_loading.transform.localRotation = Quaternion.Euler (90f, 0f, 0f);
							_loading.GetComponent<Canvas> ().worldCamera = Camera.main;
						}
						yield return null;
						var uiview = _loading ? _loading.GetComponent<UIView> () : null; 
						if (uiview)
							uiview.Show ();
						// If the state left Loading during the awaited frame, the indicator is
						// removed at once.
						if (Context.TargetState != TargetState.Loading)
							HideIndicator ();
					}
				}
				break;
			case TargetState.Loaded:
			case TargetState.Destroyed:
				HideIndicator();
				break;
			case TargetState.Error:
				HideIndicator();
				break;
			}
		}

		void HideIndicator()
		{
			if (_loading) {
				var uiView = _loading.GetComponent<UIView> ();
				if (uiView) {
					uiView.Hide ();
					Destroy (_loading, 0.5f);
				} else {
					Destroy (_loading);
				}
				// The field is cleared right away, even while a delayed destroy is pending, so the
				// next Loading can create a fresh indicator.
				_loading = null;
            }
		}
	}
}
