/*
 * Holds the last capture, a screenshot texture or a recording's file path, and acts on it through
 * commands from the event dispatcher. CaptureScreen fills Texture once the frame is rendered, and
 * RecordingComplete sets VideoPath. Save and the three share commands check VideoPath first and
 * fall back to the texture, so a recording takes precedence over a screenshot until Discard clears
 * both. Share uploads the bytes, then passes the URL the server returns to an Android share call
 * for the chosen platform.
 */
using System;
using System.Collections;
using System.IO;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Messages.Request;
using UnityEngine;
using Response = Ixvalin.ComponentModel.Messages.Response;

namespace Ixvalin.ComponentModel
{
    // The capture screen: a screenshot (CaptureScreen) or a finished recording (RecordingComplete), saved to the
    // app's data folder, uploaded and shared, or discarded.
    public sealed class CaptureViewModel : ApplicationViewModel
    {
        #region Private fields

        /// <summary>
        /// _texture is owned here and destroyed on discard; _videoPath is the file path that came
        /// with RecordingComplete.
        /// </summary>
        private Texture2D _texture;
        private string _videoPath;

        #endregion


        #region Constructors

        public CaptureViewModel() { }

        #endregion


        #region Public properties

        public Texture2D Texture
        {
            get { return _texture; }

            private set
            {
                if (_texture == value)
                    return;

                _texture = value;
                OnPropertyChanged("Texture");
            }
        }

        public string VideoPath
        {
            get { return _videoPath; }

            private set
            {
                if (_videoPath == value)
                    return;

                _videoPath = value;
                OnPropertyChanged("VideoPath");
            }
        }

        #endregion


        #region Event handlers

        [EventCallback(ApplicationCommand.CaptureScreen)]
        private IEnumerator OnCaptureScreen()
        {
            // Waits until rendering of the frame is done, which the screenshot call needs in order
            // to read a complete frame.
            yield return new WaitForEndOfFrame();
            Texture = ScreenCapture.CaptureScreenshotAsTexture();
        }

        [EventCallback(ApplicationEvent.RecordingComplete)]
        private void OnRecordingComplete(string path)
        {
            VideoPath = path;
        }

        [EventCallback(ApplicationCommand.SaveScreenshotOrRecording)]
        private IEnumerator OnSave()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.SaveScreenshotOrRecordingBegin);
            // Yields one frame after the Begin event is queued and before the file work, which
            // then runs synchronously on the main thread.
            yield return null;

            string file = Path.Combine(Application.persistentDataPath, FileName());
            if (VideoPath != null)
                File.Copy(VideoPath, file, true);
            else
                File.WriteAllBytes(file, Texture.EncodeToPNG());

            EventDispatcher.QueueEvent(this, ApplicationEvent.SaveScreenshotOrRecordingComplete, file);
        }

        [EventCallback(ApplicationCommand.ShareToWeibo)]
        private IEnumerator OnShareToWeibo()
        {
            return Share("weibo");
        }

        [EventCallback(ApplicationCommand.ShareToWeChatTimeline)]
        private IEnumerator OnShareToWeChatTimeline()
        {
            return Share("wechat.timeline");
        }

        [EventCallback(ApplicationCommand.ShareToWeChatSession)]
        private IEnumerator OnShareToWeChatSession()
        {
            return Share("wechat.session");
        }

        [EventCallback(ApplicationCommand.DiscardScreenshotOrRecording)]
        private void OnDiscard()
        {
            // A Texture2D is a native Unity object that must be destroyed explicitly; the implicit
            // bool check skips a null or already destroyed texture.
            if (Texture)
                Destroy(Texture);

            Texture = null;
            VideoPath = null;
        }

        #endregion


        #region Private routines

        private string FileName()
        {
            // Gives second resolution, e.g. Ixvalin_<yyyyMMdd>_<HHmmss>.mp4; two saves in the same
            // second get the same name, and the File.Copy with overwrite set replaces the earlier
            // file.
            return "Ixvalin_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + (VideoPath != null ? ".mp4" : ".png");
        }

        // Uploads the file, then hands its address to the platform's share call.
        private IEnumerator Share(string platform)
        {
            // The recording is read into memory whole; a screenshot is encoded to PNG again here,
            // separately from any earlier save.
            byte[] data = VideoPath != null ? File.ReadAllBytes(VideoPath) : Texture.EncodeToPNG();

            // A signed-out user uploads as user 0; FileName is computed again, so its timestamp
            // can differ from that of the saved file.
            using (var request = new UploadVideo(SignedIn ? CurrentUser.ID : 0, FileName(), data))
            {
                EventDispatcher.QueueEvent(this, ApplicationEvent.UploadVideoBegin);
                yield return request;

                // A transport failure or an unparsable reply logs the exception or the raw text
                // and reports the Failed state, so the error carries a state in this case too.
                if (!request.Success || !request.Response.IsValid)
                {
                    Debug.LogError(request.Error != null ? (object)request.Error : request.RawResponse);
                    RaiseError(ApplicationError.UploadVideoFailed, Response.UploadVideo.States.Failed);
                    yield break;
                }

                // A valid reply that is not Success is passed on with its own state.
                if (request.Response.State != Response.UploadVideo.States.Success)
                {
                    RaiseError(ApplicationError.UploadVideoFailed, request.Response.State);
                    yield break;
                }

                EventDispatcher.QueueEvent(this, ApplicationEvent.UploadVideoComplete, request.Response.Url);

                // The share call is made only after the upload has completed; any exception from
                // the Java bridge is logged and raised as ShareFailed.
                try
                {
                    using (var umeng = new AndroidJavaClass("com.ixvalin.libeyesar.UMeng"))
                    using (var instance = umeng.GetStatic<AndroidJavaObject>("instance"))
                        instance.Call("share", platform, request.Response.Url);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    RaiseError(ApplicationError.ShareFailed);
                }
            }
        }

        #endregion
    }
}
