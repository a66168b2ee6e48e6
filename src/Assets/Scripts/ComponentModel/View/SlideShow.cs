/*
 * Runs a horizontal carousel of images placed one view-width apart, with a toggle per image
 * marking the current slide. Start lays the images out. SlideLeft and SlideRight each first snap
 * every image to where any unfinished transition would end, then move the image that falls off one
 * edge to the other edge, then tween all images one width along. _index holds the current slide
 * and is shared by both slide methods. In auto mode, showing the view schedules SlideLeft, each
 * slide reschedules it and hiding cancels it.
 */
using IxbeNix.Tween;
using IxbeNix.Tween.Components;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
    // Slide Show View.
    public sealed class SlideShow : UIView
    {
        /// <summary>
        /// Slides in order. At least one is needed, since both slide methods take the index modulo
        /// this length.
        /// </summary>
        [SerializeField]
        RectTransform[] _images;

        /// <summary>
        /// Indexed by _index, so it needs at least as many entries as _images.
        /// </summary>
        [SerializeField]
        Toggle[] _toggles;

        [SerializeField]
        TweenComponent _text;

        int _index;

        [Configurable("interface.homeview.slideshow.loop")]
        bool _loop;

        [Configurable("interface.homeview.slideshow.tansition.duration")]
        float _duration;

        [Configurable("interface.homeview.slideshow.tansition.ease")]
        EaseType _ease;

        [Configurable("interface.homeview.slideshow.auto.enabled")]
        bool _auto;

        [Configurable("interface.homeview.slideshow.auto.direction")]
        string _direction;

        [Configurable("interface.homeview.slideshow.auto.length")]
        float _length;

        // Override current block raycast type.
        protected override BlockRaycastType BlockRaycasts { get { return BlockRaycastType.Ignore; } }

        // Initialize images.
        protected override void Start()
        {
            base.Start();

            for (int i = 0; i < _images.Length; i++)
            {
                var position = _images[i].localPosition;
                // Image i is centred at (i + 0.5) widths. With width 400, image 0 sits at 200,
                // image 1 at 600 and image 2 at 1000, and the slot at 0.5 width is the one shown.
                position.x = Rect.width * (i + 0.5f);
                _images[i].localPosition = position;
            }
        }

        // Show text after display tweened.
        protected override void OnShow(float duration, EaseType easeType)
        {
            base.OnShow(duration, easeType);

            _text.Tween();

            // The IsInvoking check keeps a repeated show from stacking a second pending auto
            // slide.
            if (_auto && !IsInvoking("SlideLeft")) Invoke("SlideLeft", _length);
        }

        // Stop text tween.
        protected override void OnHide(float duration, EaseType easeType)
        {
            _text.Stop();

            // Cancels every pending Invoke on this component, the auto slide included.
            CancelInvoke();
        }

        // Auto slide left.
        // Called by the corresponding toggle in the Inspector.
        public void SlideLeft()
        {
            _index++;

            // Wraps past the last image back to 0.
            if (_index > _images.Length - 1)
                _index = 0;

            StopAllCoroutines();

            // a transition still running is cut short: the shown image and the others go where it would end
            var rest = new Vector3(_images[(_index + _images.Length - 1) % _images.Length].localPosition.x - Rect.width * 0.5f, 0, 0);

            foreach (var image in _images)
            {
                // At rest the previously shown image sits at 0.5W, so the shift is zero.
                // Mid-transition it is off by the distance not yet travelled, and subtracting the
                // shift snaps every image to its end position.
                image.localPosition -= rest;

                // An image left of the view is moved to 2.5W so it can come in from the right.
                // With three images, going from index 1 to 2 moves image 0 from -0.5W to 2.5W, and
                // the tween then leaves it at 1.5W.
                if (image.localPosition.x < 0)
                {
                    var position = image.localPosition;
                    position.x = Rect.width * 2.5f;
                    image.localPosition = position;
                }

                // Every image moves one width left in local space, so the new index lands on 0.5W.
                FlexiTween.TweenPositionAdd(image, new Vector3(-Rect.width, 0, 0))
                        .SetSpace(Space.Self)
                        .SetDuration(_duration)
                        .SetEase(_ease)
                        .StartWith(this);
            }

            _toggles[_index].isOn = true;

            // Restarts the countdown, so a manual slide gives the new image a full _length before
            // the next automatic one.
            if (_auto) { CancelInvoke("SlideLeft"); Invoke("SlideLeft", _length); }
        }

        // Auto silde right.
        // Called by the corresponding toggle in the Inspector.
        public void SlideRight()
        {
            _index--;

            // Wraps below 0 to the last image.
            if (_index < 0)
                _index = _images.Length - 1;

            StopAllCoroutines();

            // a transition still running is cut short: the shown image and the others go where it would end
            var rest = new Vector3(_images[(_index + 1) % _images.Length].localPosition.x - Rect.width * 0.5f, 0, 0);

            foreach (var image in _images)
            {
                image.localPosition -= rest;

                // Any image right of the shown slot moves three widths left. Going from the start
                // layout to index 2, image 1 goes from 1.5W to -1.5W and image 2 from 2.5W to
                // -0.5W, and after the one-width tween right, image 2 shows at 0.5W.
                if (image.localPosition.x > Rect.width * 0.5f)
                {
                    var position = image.localPosition;
                    position.x -= Rect.width * 3f;
                    image.localPosition = position;
                }

                FlexiTween.TweenPositionAdd(image, new Vector3(Rect.width, 0, 0))
                        .SetSpace(Space.Self)
                        .SetDuration(_duration)
                        .SetEase(_ease)
                        .StartWith(this);
            }

            _toggles[_index].isOn = true;

            // Auto mode always advances with SlideLeft, even after a right slide.
            if (_auto) { CancelInvoke("SlideLeft"); Invoke("SlideLeft", _length); }
        }
    }
}
