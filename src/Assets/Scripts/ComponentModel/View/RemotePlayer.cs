/*
 * Drives the play, loading and failure overlays of a remote player from four view-model
 * properties. Every serialized part is null-checked, so any of them may be left unassigned.
 * Playing shows the play button only when not playing; loading hides play and failure, runs the
 * loading tween and its effect, and shows the progress readouts. Failure swaps play and loading
 * for the failure overlay, and progress is written to both a UI Text and a world TextMesh as a
 * bare percentage.
 */
namespace Ixvalin.ComponentModel.View
{
    using IxbeNix.Tween.Components;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RemotePlayerViewModel))]
    public sealed class RemotePlayer : View<RemotePlayerViewModel>
    {
        [SerializeField]
        private TweenComponent _play;

        [SerializeField]
        private TweenComponent _loading;

        [SerializeField]
        private TweenComponent _loadingFx;

        [SerializeField]
        private TweenComponent _failed;

        [SerializeField]
        private Text _progressText;

        [SerializeField]
        private TextMesh _progressMesh;


        [PropertyChangedCallback("IsPlaying")]
        private void OnPlayStateChanged()
        {
            // A change in play state also clears any failure overlay and stops the loading effect.
            if (_failed)
                _failed.Toggle(false);

            if (_play)
                _play.Toggle(!Context.IsPlaying);

            if (_loadingFx)
                _loadingFx.Stop();
        }

        [PropertyChangedCallback("IsLoading")]
        private void OnLoadingStateChanged()
        {
            if (_failed)
                _failed.Toggle(false);

            // Play is hidden whether loading starts or stops; a later IsPlaying change is what
            // brings it back.
            if (_play)
                _play.Toggle(false);

            if (_loading)
                _loading.Toggle(Context.IsLoading);

            if (_loadingFx)
            {
                if (Context.IsLoading)
                    _loadingFx.Tween();
                else
                    _loadingFx.Stop();
            }

            if (_progressText)
                _progressText.enabled = Context.IsLoading;

            if (_progressMesh)
                _progressMesh.gameObject.SetActive(Context.IsLoading);
        }

        [PropertyChangedCallback("LoadingProgress")]
        private void OnLoadingProgressChanged()
        {
            if (_progressText)
                _progressText.text = Context.LoadingProgress.ToString("P0").Trim('%');

            if (_progressMesh)
                _progressMesh.text = Context.LoadingProgress.ToString("P0").Trim('%');

        }

        [PropertyChangedCallback("Failed")]
        private void OnFailedChanged()
        {
            // Clearing Failed toggles both play and loading back on, and setting it hides both
            // before the failure overlay shows.
            if (_play)
                _play.Toggle(!Context.Failed);

            if (_loading)
                _loading.Toggle(!Context.Failed);

            if (_loadingFx)
                _loadingFx.Stop();

            if (_failed)
                _failed.Toggle(Context.Failed);
        }
    }
}
