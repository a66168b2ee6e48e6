/*
 * Plays a shadow tween on a UI RectTransform when the object is clicked, and can centre the shadow
 * on the click point. OnPointerClick stores the event and calls the inherited Tween, and Build
 * reads that stored event to place the shadow. Each tweener that Build creates stays in a list
 * until its end callback removes it. OnDisable disposes whatever is still in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxbeNix.Tween.Components
{
    [RequireComponent(typeof(Graphic))]
    [AddComponentMenu("FlexiTween/Tween Shadow")]
    public class TweenShadow : TweenEaseComponent, IPointerClickHandler
    {
        [SerializeField]
        private RectTransform _target;
        [SerializeField]
        private Color _color = new Color(0F, 0F, 0F, 0.5F);
        [SerializeField]
        private float _spread = 1.5F;
        [SerializeField]
        private Texture2D _texture;
        [SerializeField]
        private bool _overflow = true;
        [SerializeField]
        private Vector2 _position;
        [SerializeField]
        private bool _follow = true;

        /// <summary>
        /// Tweeners that have not ended yet. Build fills it, OnTweenEnd trims it and OnDisable
        /// empties it.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        /// <summary>
        /// Last click event. It stays null until the first click, and while it is null Build falls
        /// back to _position.
        /// </summary>
        private PointerEventData _data;

        public override UnityEngine.Object Target { get { return _target; } }

        /// <summary>
        /// Checks for a Graphic on this GameObject, not on _target.
        /// </summary>
        protected override bool IsValid { get { return _target && GetComponent<Graphic>(); } }

        public override bool SingleInstance { get { return false; } }

        protected override void Reset()
        {
            _target = GetComponent<RectTransform>();
        }

        protected override FlexiTween.Tweenable Build()
        {
            // With _follow on and a stored click, the click position goes through
            // _target.InverseTransformPoint and the cast to Vector2 drops z. Otherwise the fixed
            // _position is used. Every new tweener is registered so that OnDisable can dispose it.
            var tweener = FlexiTween.TweenShadow(_target).SetDuration(duration).SetTexture(_texture).SetColor(_color).SetSpread(_spread).SetOverflow(_overflow).SetPosition(_follow && _data != null ? (Vector2)_target.InverseTransformPoint(_data.position) : _position).SetDelay(delay).SetCurve(curve).SetEase(ease).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop).AddEnd(OnTweenEnd);
            _disposables.Add(tweener);
            return tweener;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Disposes each tweener that has not reached its end callback, then clears the list so
            // none is disposed twice.
            _disposables.ForEach(delegate (IDisposable disposable) { disposable.Dispose(); });
            _disposables.Clear();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _data = eventData;
            Tween();
        }

        private void OnTweenEnd(FlexiTween.Tweenable tweenable)
        {
            // Receives the same object that Build added, so its entry leaves the list.
            _disposables.Remove(tweenable as IDisposable);
        }
    }
}
