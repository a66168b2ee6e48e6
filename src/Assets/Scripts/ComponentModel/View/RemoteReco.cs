/*
 * Attaches a loading indicator to the currently tracked target while that target's content loads.
 * On Loading, the prefab named by the configured style is loaded from Resources, instantiated and
 * parented under the trackable, then shown one frame later. On Loaded, Destroyed or Error, the
 * indicator is hidden and destroyed. Only one indicator exists at a time, and the state and
 * trackable are rechecked after each asynchronous wait.
 */
namespace Ixvalin.ComponentModel.View
{
    using System.Collections;
    using Configuration;
    using Observable;
    using UnityEngine;

    [RequireComponent(typeof(RemoteRecoViewModel))]
    public sealed class RemoteReco : View<RemoteRecoViewModel>
    {
        /// <summary>
        /// The single indicator instance, or null when none exists.
        /// </summary>
        private GameObject _loading;

        /// <summary>
        /// Resolved to the resource path "Views/&lt;style&gt;".
        /// </summary>
        [Configurable("interface.loading.style")]
        private string _style;

        [PropertyChangedCallback("TargetState")]
        private IEnumerator OnTargetStateChanged()
        {
            // Without a current trackable, the state change is ignored entirely, including the
            // hiding cases.
            if (!Context.CurrentTrackable)
                yield break;

            switch (Context.TargetState)
            {
                case TargetState.Loading:
                    // An indicator already exists, so a repeated Loading does not create a second
                    // one.
                    if (_loading)
                        yield break;

                    var request = Resources.LoadAsync<GameObject>("Views/" + _style);
                    yield return request;

                    // The trackable is rechecked because it may have been lost while the prefab
                    // was loading.
                    if (request.asset is GameObject && Context.CurrentTrackable)
                    {
                        _loading = Instantiate((GameObject) request.asset);

                        if (_loading)
                        {
                            SceneViewModel viewmodel = _loading.GetComponent<SceneViewModel>();
                            // Only prefabs carrying a SceneViewModel are placed on the trackable;
                            // others stay unparented.
                            if (viewmodel)
                            {
                                _loading.transform.SetParent(Context.CurrentTrackable.transform, false);
                                // A scale of 1/1000 makes, for example, a 500-unit-wide canvas 0.5
                                // units wide on the target.
                                _loading.transform.localScale = Vector3.one / 1000f;
                                // Rotating 90 degrees about X lays the canvas in the trackable's
                                // XZ plane.
                                _loading.transform.localRotation = Quaternion.Euler(90f, 0, 0);

                                _loading.GetComponent<Canvas>().worldCamera = Camera.main;
                            }

                            yield return null;

                            // HideIndicator may have run during the one-frame wait, so _loading is
                            // checked again.
                            UIView uiview = _loading ? _loading.GetComponent<UIView>() : null;
                            if (uiview)
                            {
                                uiview.Show();
                            }

                            // If the state left Loading during the waits, the indicator that was
                            // just shown is removed at once.
                            if (Context.TargetState != TargetState.Loading)
                            {
                                HideIndicator();
                            }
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

        /// <summary>
        /// If the indicator has a UIView, it is hidden and destroyed after 0.5 s, which leaves time
        /// for its hide transition; otherwise it is destroyed at once. Clearing _loading lets the
        /// next Loading create a fresh indicator.
        /// </summary>
        private void HideIndicator()
        {
            if (_loading)
            {
                UIView uiview = _loading.GetComponent<UIView>();
                if (uiview)
                {
                    uiview.Hide();
                    Destroy(_loading, 0.5f);
                }
                else
                {
                    Destroy(_loading);
                }
                _loading = null;
            }
        }
    }
}
