/*
 * Drives the tracked-target screen from its view model. Property-change callbacks react to
 * application, tracking, target, recording, bookmark and album state: they slide the header, sub
 * header, reset menu, footer, album menu and album list between on- and off-screen alignments, and
 * they update the thumbnail, toggles, progress fill and album entries. Button handlers send
 * application commands, while the album menu and image list open and close locally with tweens.
 * Several tweens are combined with * into one joint started on this component, and
 * StopAllCoroutines is called before some of them to halt coroutines running on this component
 * first.
 */
using IxbeNix.Tween;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
    // Target Tracked View.
    [RequireComponent(typeof(TrackedViewModel))]
    public sealed class TargetTracked : UIView<TrackedViewModel>
    {
        // Header.
        [SerializeField]
        RectTransform _header;

        // Sub header.
        [SerializeField]
        RectTransform _subHeader;

        // Reset menu.
        [SerializeField]
        RectTransform _resetMenu;

        // Footer.
        [SerializeField]
        RectTransform _footer;

        // Thumb RawImage.
        [SerializeField]
        RawImage _thumb;

        // Recording toggle.
        [SerializeField]
        Toggle _recordingToggle;

        // Bookmark toggle.
        [SerializeField]
        Toggle _bookmarkToggle;

        // Recording progress image.
        [SerializeField]
        Image _fill;

        // Slide hint image.
        [SerializeField]
        Image _hint;

        // Album frosted glass panel.
        [SerializeField]
        CanvasGroup _panel;

        // Album menu.
        [SerializeField]
        RectTransform _menu;

        // Album title text.
        [SerializeField]
        Text _albumTitle;

        // Album list.
        [SerializeField]
        RectTransform _list;

        // Inner layout group.
        [SerializeField]
        LayoutGroup _group;

        // The pop-up when the switch thumb button is clicked.
        [SerializeField]
        GameObject _thumbMenu;

        // Album prefab flyweight.
        GameObject _prefab;

        protected override void OnShow(float duration, EaseType easeType)
        {
            base.OnShow(duration, easeType);

            // TopOnTop is the header's shown alignment; OnHide uses BottomOnTop for it.
            FlexiTween.Tweenable joint = FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.TopOnTop)
                                 .SetDuration(duration)
                                 .SetEase(easeType);

            // In preview the sub header is left where it is.
            if (!Context.IsPreview)
            {
                joint *= FlexiTween.TweenAlignmentTo(_subHeader, FlexiTween.VerticalAlignment.BottomOnTop)
                                   .SetDuration(duration)
                                   .SetEase(easeType);
            }

            // Only a loaded target brings the reset menu and footer to their shown alignments, the
            // same ones the Loaded case of OnTargetStateChanged uses.
            if (Context.TargetState == TargetState.Loaded)
            {
                joint *= FlexiTween.TweenAlignmentTo(_resetMenu, FlexiTween.VerticalAlignment.TopOnTop)
                                   .SetDuration(duration)
                                   .SetEase(easeType) *
                         FlexiTween.TweenAlignmentTo(_footer, FlexiTween.VerticalAlignment.BottomOnBottom)
                                   .SetDuration(duration)
                                   .SetEase(easeType);
            }
            else
            {
                // Otherwise both go to the alignments OnHide uses, keeping them out until the
                // target finishes loading.
                joint *= FlexiTween.TweenAlignmentTo(_footer, FlexiTween.VerticalAlignment.TopOnBottom)
                                   .SetDuration(duration)
                                   .SetEase(easeType) *
                         FlexiTween.TweenAlignmentTo(_resetMenu, FlexiTween.VerticalAlignment.BottomOnTop)
                                   .SetDuration(duration)
                                   .SetEase(easeType);
            }

            // All parts start together as one joint with the same duration and ease.
            joint.StartWith(this);
        }

        // Make albums non-interactable when view is hidden.
        protected override void OnHide(float duration, EaseType easeType)
        {
            base.OnHide(duration, easeType);

            // The album panel stops catching input and turns invisible at once, without a tween,
            // while the album menu slides out below.
            _panel.blocksRaycasts = false;
            _panel.alpha = 0;

            (FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.BottomOnTop)
                      .SetDuration(duration)
                      .SetEase(easeType) *
            FlexiTween.TweenAlignmentTo(_footer, FlexiTween.VerticalAlignment.TopOnBottom)
                      .SetDuration(duration)
                      .SetEase(easeType) *
            FlexiTween.TweenAlignmentTo(_resetMenu, FlexiTween.VerticalAlignment.BottomOnTop)
                      .SetDuration(duration)
                      .SetEase(easeType) *
            FlexiTween.TweenAlignmentTo(_menu, FlexiTween.VerticalAlignment.TopOnBottom)
                      .SetDuration(duration)
                      .SetEase(easeType) *
            FlexiTween.TweenAlignmentTo(_list, FlexiTween.HorizontalAlignment.LeftOnRight)
                      .SetDuration(duration)
                      .SetEase(easeType))
                      .StartWith(this);
        }

        // Handle application state changes.
        [PropertyChangedCallback("ApplicationState")]
        void OnApplicationStateChanged()
        {
            // Only None and Loading hide the view; other states leave visibility to the tracking
            // callbacks.
            switch (Context.ApplicationState)
            {
                case ApplicationState.None:
                case ApplicationState.Loading: Hide(); break;
            }
        }

        // Handle vuforia mode changes.
        [PropertyChangedCallback("VuforiaMode")]
        void OnVuforiaModeChanged()
        {
            // The thumb menu is available only in Cloud mode; Local and Remote hide it, and other
            // values change nothing.
            switch (Context.VuforiaMode)
            {
                case VuforiaMode.Local:
                case VuforiaMode.Remote: _thumbMenu.gameObject.SetActive(false); break;
                case VuforiaMode.Cloud: _thumbMenu.gameObject.SetActive(true); break;
            }
        }

        // Handle vuforia state changes.
        [PropertyChangedCallback("VuforiaState")]
        void OnVuforiaStateChanged()
        {
            // States before tracking hide the view. Tracking hides it only outside preview, so a
            // view shown by OnPreviewStateChanged stays up.
            switch (Context.VuforiaState)
            {
                case VuforiaState.None:
                case VuforiaState.Initialized:
                case VuforiaState.Started:
                case VuforiaState.Idle:
                    Hide(); break;
                case VuforiaState.Tracking:
                    if (!Context.IsPreview)
                        Hide(); break;
                case VuforiaState.Tracked:
                    // A fresh Tracked shows the whole view. Coming back from Lost only brings the
                    // header in and slides the sub header out with the hide timing, undoing the
                    // Lost branch.
                    if (Context.LastVuforiaState != VuforiaState.Lost)
                        Show();
                    else // Lost to Tracked.
                    {
                        StopAllCoroutines();

                        (FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.TopOnTop)
                                   .SetDuration(showDuration)
                                   .SetEase(showEase) *
                         FlexiTween.TweenAlignmentTo(_subHeader, FlexiTween.VerticalAlignment.BottomOnTop)
                                   .SetDuration(hideDuration)
                                   .SetEase(hideEase))
                        .StartWith(this);
                    }
                    break;
                case VuforiaState.Lost:
                    // Lost straight after Tracked halts running coroutines and slides the sub
                    // header in, unless recording, in which case it stays where it is; the rest of
                    // the view is untouched.
                    if (Context.LastVuforiaState == VuforiaState.Tracked)
                    {
                        StopAllCoroutines();

                        if (!Context.IsRecording)
                            FlexiTween.TweenAlignmentTo(_subHeader, FlexiTween.VerticalAlignment.TopOnTop)
                                      .SetDuration(showDuration)
                                      .SetEase(showEase)
                                      .StartWith(this);
                    }
                    break;
            }
        }

        // Handle target state changes.
        [PropertyChangedCallback("TargetState")]
        void OnTargetStateChanged()
        {
            // Loading slides the album list out, drops the panel's input blocking at once and
            // fades the panel while the album menu slides out. Loaded brings in the reset menu and
            // footer. Other states change nothing.
            switch (Context.TargetState)
            {
                case TargetState.Loading:
                    FlexiTween.TweenAlignmentTo(_list, FlexiTween.HorizontalAlignment.LeftOnRight)
                              .SetDuration(hideDuration)
                              .SetEase(hideEase)
                              .StartWith(this);

                    _panel.blocksRaycasts = false;

                    (FlexiTween.TweenAlphaTo(_panel, 0)
                               .SetDuration(hideDuration)
                               .SetEase(hideEase) *
                     FlexiTween.TweenAlignmentTo(_menu, FlexiTween.VerticalAlignment.TopOnBottom)
                               .SetDuration(hideDuration)
                               .SetEase(hideEase))
                    .StartWith(this);
                    break;
                case TargetState.Loaded:
                    // Halts coroutines still running on this component before the reset menu and
                    // footer slide in.
                    StopAllCoroutines();

                    (FlexiTween.TweenAlignmentTo(_resetMenu, FlexiTween.VerticalAlignment.TopOnTop)
                               .SetDuration(showDuration)
                               .SetEase(showEase) *
                     FlexiTween.TweenAlignmentTo(_footer, FlexiTween.VerticalAlignment.BottomOnBottom)
                               .SetDuration(showDuration)
                               .SetEase(showEase))
                    .StartWith(this);
                    break;
            }
        }

        // Handle preview state changes.
        [PropertyChangedCallback("IsPreview")]
        void OnPreviewStateChanged()
        {
            // Entering preview shows the view; leaving preview does nothing here.
            if (Context.IsPreview)
                Show();
        }

        // Update thumb texture.
        [PropertyChangedCallback("ThumbTexture")]
        void OnThumbTextureChanged()
        {
            _thumb.texture = Context.ThumbTexture;
        }

        // Update recording button interactable state.
        [PropertyChangedCallback("IsRecordingSupported")]
        void OnRecordingSupportChanged()
        {
            // Recording can be started only when the model reports support.
            _recordingToggle.interactable = Context.IsRecordingSupported;
        }

        // Toggle recording button toggle value silently.
        [PropertyChangedCallback("IsRecording")]
        void OnRecordingStateChanged()
        {
            // Toggle the value silently.
            var valueChanged = _recordingToggle.onValueChanged;

            // Persistent (Inspector-wired) listeners are switched off so that setting isOn from
            // the model does not fire them and send a command back. Listeners added from code
            // still run.
            for (var i = 0; i < valueChanged.GetPersistentEventCount(); i++)
                valueChanged.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);

            _recordingToggle.isOn = Context.IsRecording;

            // Every persistent listener is then set to RuntimeOnly, whatever state it had before.
            for (var i = 0; i < valueChanged.GetPersistentEventCount(); i++)
                valueChanged.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.RuntimeOnly);

            // Slide down if it is a recognized image.
            if (Context.VuforiaState == VuforiaState.Lost)
            {
                // Only while tracking is lost: starting a recording slides the sub header out and
                // stopping it slides the header back in, matching the Lost branch of
                // OnVuforiaStateChanged.
                if (Context.IsRecording)
                    FlexiTween.TweenAlignmentTo(_subHeader, FlexiTween.VerticalAlignment.BottomOnTop)
                              .SetDuration(hideDuration)
                              .SetEase(hideEase)
                              .StartWith(this);
                else
                    FlexiTween.TweenAlignmentTo(_subHeader, FlexiTween.VerticalAlignment.TopOnTop)
                              .SetDuration(showDuration)
                              .SetEase(showEase)
                              .StartWith(this);
            }
        }

        // Update recording button tweening state.
        [PropertyChangedCallback("RecordingProgress")]
        void OnRecordingProgressChanged()
        {
            // The progress value goes straight into the fill amount, which Unity clamps to 0..1.
            _fill.fillAmount = Context.RecordingProgress;
        }

        // Toggle bookmark button toggle value silently.
        [PropertyChangedCallback("BookmarkState")]
        void OnBookmarkStateChanged()
        {
            // Toggle the value silently.
            var valueChanged = _bookmarkToggle.onValueChanged;

            // Same silent update as the recording toggle, so a bookmark change coming from the
            // model does not re-run the Inspector-wired handlers.
            for (var i = 0; i < valueChanged.GetPersistentEventCount(); i++)
                valueChanged.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);

            _bookmarkToggle.isOn = Context.BookmarkState;

            for (var i = 0; i < valueChanged.GetPersistentEventCount(); i++)
                valueChanged.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
        }

        // Update album list.
        [PropertyChangedCallback("Albums")]
        IEnumerator OnAlbumsChanged()
        {
            // Destroy old albums.
            foreach (Transform child in _group.transform)
                Destroy(child.gameObject);

            // Create new albums.
            if (Context.Albums != null && Context.Albums.Length > 0)
            {
                // The Album prefab is loaded from Resources once and cached, so the coroutine
                // waits on the load only the first time.
                if (!_prefab)
                {
                    var request = Resources.LoadAsync<GameObject>("Views/Album");
                    yield return request;
                    _prefab = request.asset as GameObject;
                }

                // If the load finds nothing, no entries are created and _prefab stays null, so the
                // next album change tries the load again.
                if (_prefab)
                {
                    foreach (var album in Context.Albums)
                    {
                        var albumObject = Instantiate(_prefab);
                        // worldPositionStays false keeps the prefab's local layout so the layout
                        // group can place it.
                        albumObject.transform.SetParent(_group.transform, false);
                        albumObject.GetComponent<AlbumViewModel>().Album = album;
                    }
                }

                // Marks the entry whose album equals the current one, compared with ==, as
                // selected.
                foreach (var album in _group.GetComponentsInChildren<AlbumViewModel>())
                    album.IsSelected = album.Album == Context.CurrentAlbum;
            }

            // Toggle hint.
            _hint.gameObject.SetActive(Context.Albums != null && Context.Albums.Length > 1);
        }

        // Update current album.
        [PropertyChangedCallback("CurrentAlbum")]
        void OnCurrentAlbumChanged()
        {
            // With no current album, the title is empty.
            _albumTitle.text = Context.CurrentAlbum != null ? Context.CurrentAlbum.Name : string.Empty;

            // Same selection rule as after the list is rebuilt.
            foreach (var album in _group.GetComponentsInChildren<AlbumViewModel>())
                album.IsSelected = album.Album == Context.CurrentAlbum;
        }

        // Close the specified target.
        // Called by the corresponding button in the Inspector.
        public void CloseTarget()
        {
            this.SendCommand(ApplicationCommand.CloseTarget);
        }

        // Reload the specified target.
        // Called by the corresponding button in the Inspector.
        public void ResetTarget()
        {
            this.SendCommand(ApplicationCommand.ResetTarget);
        }

        // Capture screen shot.
        // Called by the corresponding button in the Inspector.
        public void CaptureScreen()
        {
            this.SendCommand(ApplicationCommand.CaptureScreen);
        }

        // Capture screen record.
        // Called by the corresponding button in the Inspector.
        public void ToggleRecordScreen()
        {
            this.SendCommand(ApplicationCommand.ToggleRecording);
        }

        // Change bookmark state for the specified target.
        // Called by the corresponding button in the Inspector.
        public void BookmarkTarget(bool add)
        {
            // true asks for the target to be added to the album, false for it to be removed.
            this.SendCommand(add ? ApplicationCommand.AddTarget2Album : ApplicationCommand.DeleteTargetFromAlbum);
        }

        // Open album menu.
        // Called by the corresponding button in the Inspector.
        public void OpenAlbumMenu()
        {
            // Input blocking is turned on before the fade starts, so the panel catches touches
            // during the fade-in.
            _panel.blocksRaycasts = true;

            (FlexiTween.TweenAlphaTo(_panel, 1)
                       .SetDuration(showDuration)
                       .SetEase(showEase) *
             FlexiTween.TweenAlignmentTo(_menu, FlexiTween.VerticalAlignment.BottomOnBottom)
                       .SetDuration(showDuration)
                       .SetEase(showEase))
            .StartWith(this);
        }

        // Close album menu.
        // Called by the corresponding button in the Inspector.
        public void CloseAlbumMenu()
        {
            // Blocking is turned off at once, so the view behind takes input while the panel is
            // still fading out.
            _panel.blocksRaycasts = false;

            (FlexiTween.TweenAlphaTo(_panel, 0)
                       .SetDuration(hideDuration)
                       .SetEase(hideEase) *
             FlexiTween.TweenAlignmentTo(_menu, FlexiTween.VerticalAlignment.TopOnBottom)
                       .SetDuration(hideDuration)
                       .SetEase(hideEase))
            .StartWith(this);
        }

        // Open recognized image list.
        // Called by the corresponding button in the Inspector.
        public void OpenRecoImageList()
        {
            // The camera stays paused while the list is open; CloseRecoImageList resumes it.
            this.SendCommand(ApplicationCommand.PauseCamera);

            // RightOnRight is the open alignment. LeftOnRight, used by the close handler, OnHide
            // and target loading, is the closed one.
            FlexiTween.TweenAlignmentTo(_list, FlexiTween.HorizontalAlignment.RightOnRight)
                      .SetDuration(showDuration)
                      .SetEase(showEase)
                      .StartWith(this);
        }

        // Resume recognized image list.
        // Called by the corresponding button in the Inspector.
        public void CloseRecoImageList()
        {
            this.SendCommand(ApplicationCommand.ResumeCamera);

            FlexiTween.TweenAlignmentTo(_list, FlexiTween.HorizontalAlignment.LeftOnRight)
                      .SetDuration(hideDuration)
                      .SetEase(hideEase)
                      .StartWith(this);
        }
    }
}
