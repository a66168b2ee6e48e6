/*
 * Top-level view that controls a splash overlay, the background and the dock across application
 * loading and tracking. Loading shows the splash and blocks input. Loaded fades the splash out
 * after a 1-second delay with the configured duration and ease, and releases input only when the
 * fade ends. When tracking starts, the background and dock vanish at once; on return to Idle, they
 * reappear after the configured fade-in delay.
 */
namespace Ixvalin.ComponentModel.View
{
    using Configuration;
    using IxbeNix.Tween;
    using static IxbeNix.Tween.EasingCurve;
    using IxbeNix.Tween.Extensions;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RootViewModel))]
    public sealed class Root : UIView<RootViewModel>
    {
        [SerializeField]
        private Image _background;

        [SerializeField]
        private CanvasGroup _dock;

        [SerializeField]
        private CanvasGroup _splash;

        [Configurable("interface.homeview.transition.in.duration")]
        private float _fadeinDuration;

        [Configurable("interface.homeview.transition.out.duration")]
        private float _fadeoutDuration;

        [Configurable("interface.homeview.transition.out.ease")]
        private EaseType _fadeoutEase;

        [PropertyChangedCallback("ApplicationState")]
        private void OnApplicationStateChanged()
        {
            switch (Context.ApplicationState)
            {
                case ApplicationState.Loading:
                    _splash.alpha = 1;
                    _splash.blocksRaycasts = true;
                    break;
                case ApplicationState.Loaded:
                    StopAllCoroutines();
                    // blocksRaycasts stays true until the tween's end callback, so input cannot
                    // reach the views behind the splash while it is still fading.
                    FlexiTween.TweenAlphaTo(_splash, 0).SetDuration(_fadeoutDuration).SetEase(_fadeoutEase).SetDelay(1).AddEnd(a => _splash.blocksRaycasts = false).StartWith(this);
                    break;
            }
        }

        [PropertyChangedCallback("VuforiaState")]
        private void OnVuforiaStateChanged()
        {
            switch (Context.VuforiaState)
            {
                case VuforiaState.Tracking:
                    _background.enabled = false;
                    // _dock is optional here, while _background is used without a check.
                    if (_dock)
                        _dock.alpha = 0;
                    break;
                case VuforiaState.Idle:
                    // Runs once because of the call counter of 1, after a delay of
                    // _fadeinDuration.
                    FlexiTween.Run(a =>
                        {
                            if (_dock)
                                _dock.alpha = 1;
                            _background.enabled = true;
                        })
                              .SetFrameTick(1)
                              .SetCallCounter(1)
                              .SetDelay(_fadeinDuration)
                              .StartWith(this);
                    break;
            }
        }
    }
}
