using IxbeNix.Tween.Components;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
    // Video player view.
    [RequireComponent(typeof(VideoPlayerViewModel))]
    public sealed class VideoPlayer : View<VideoPlayerViewModel>
    {
        // Play toggle.
        [SerializeField]
        TweenComponent _toggle;

        // Update player view according to the player state.
        [PropertyChangedCallback("IsPlaying")]
        void OnPlayStateChanged()
        {
            // The toggle is optional; Unity's bool check skips it when unassigned or destroyed. It
            // receives the inverse of IsPlaying.
            if (_toggle) _toggle.Toggle(!Context.IsPlaying);
        }
    }
}
