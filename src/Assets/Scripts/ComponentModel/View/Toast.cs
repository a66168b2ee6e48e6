/*
 * Shows a short message bar. A content change sets the text and shows the view, and the header
 * slides in with the configured in-timing. Once that slide ends, a delayed run hides the view
 * again after the configured length. Showing and hiding use the toast's own configured durations
 * and eases instead of the ones passed in.
 */
using IxbeNix.Tween;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
    // Toast view.
    [RequireComponent(typeof(ToastViewModel))]
    public sealed class Toast : UIView<ToastViewModel>
    {
        // Header.
        [SerializeField]
        RectTransform _header;

        // Content text.
        [SerializeField]
        Text _text;

        // Background image.
        [SerializeField]
        Image _image;

        // Show duration
        [Configurable("interface.toast.transition.in.duration")]
        float _fadeinDuration;

        // Show tweening ease
        [Configurable("interface.toast.transition.in.ease")]
        EaseType _fadeinEase;

        // Hide duration
        [Configurable("interface.toast.transition.out.duration")]
        float _fadeoutDuration;

        // Hide tweening ease
        [Configurable("interface.toast.transition.out.ease")]
        EaseType _fadeoutEase;

        // Toast show length.
        [Configurable("interface.toast.length")]
        float _length;

        // Default background color.
        [Configurable("interface.toast.background")]
        Color _background;

        // Default foreground color.
        [Configurable("interface.toast.foreground")]
        Color _foreground;

        // Init default colors.
        protected override void Start()
        {
            base.Start();

            // The configured colours are applied once at start.
            _text.color = _foreground;
            _image.color = _background;
        }

        // Show and schedule hide.
        protected override void OnShow(float duration, EaseType easeType)
        {
            // The passed duration and ease are ignored; the base class gets the configured fade-in
            // values.
            base.OnShow(_fadeinDuration, _fadeinEase);

            FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.TopOnTop)
                      .SetDuration(_fadeinDuration)
                      .SetEase(_fadeinEase)
                      .AddEnd(delegate
                       {
                         // A run with frame tick 1, call count 1 and delay _length calls Hide, so
                         // the delay counts from the end of the slide-in, not from the Show call.
                         FlexiTween.Run(delegate
                         {
                             Hide();
                         })
                         .SetFrameTick(1)
                         .SetCallCounter(1)
                         .SetDelay(_length)
                         .StartWith(this);
                     })
                     .StartWith(this);
        }

        // Hide with tweening.
        protected override void OnHide(float duration, EaseType easeType)
        {
            // The base class gets the configured fade-out values, not the passed ones.
            base.OnHide(_fadeoutDuration, _fadeoutEase);

            FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.BottomOnTop)
                      .SetDuration(_fadeoutDuration)
                      .SetEase(_fadeoutEase)
                      .StartWith(this);
        }

        // Show Toast when content changes.
        [PropertyChangedCallback("Content")]
        void OnContentChanging()
        {
            // The text is set before Show so the new content is in place when the slide starts.
            _text.text = Context.Content;
            Show();
        }
    }
}
