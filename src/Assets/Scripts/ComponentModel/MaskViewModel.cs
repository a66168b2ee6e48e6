/*
 * Drives a blocking mask from application events. Each long-running operation's Begin event shows
 * the mask. Its Complete event, or any raised application error, hides it. Data-update progress
 * fills in the mask's text. Both properties notify only on a real change.
 */
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace Ixvalin.ComponentModel
{
    public sealed class MaskViewModel : ViewModel
    {
        private bool _isVisible;
        private string _content;

        public MaskViewModel()
        {
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Every real visibility change clears Content, so a percentage left from an
                // earlier update never appears on the next mask.
                if (_isVisible == value) return;
                _isVisible = value;
                Content = null;
                OnPropertyChanged();
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                if (_content == value) return;
                _content = value;
                OnPropertyChanged();
            }
        }

        [EventCallback(typeof(ApplicationEvent))]
        private void OnApplicationEvent(EventArgs args)
        {
            // Events not listed here leave the mask as it is.
            switch (args.GetUnderlyingEvent<ApplicationEvent>())
            {
                case ApplicationEvent.RemoteCheckBegin:
                case ApplicationEvent.UpdateDataBegin:
                case ApplicationEvent.GetCommentsBegin:
                case ApplicationEvent.PostCommentBegin:
                case ApplicationEvent.SignInBegin:
                case ApplicationEvent.SignUpBegin:
                case ApplicationEvent.ResetPasswordBegin:
                case ApplicationEvent.RecognitionInitializeBegin:
                case ApplicationEvent.SaveScreenshotOrRecordingBegin:
                case ApplicationEvent.UploadVideoBegin:
                    IsVisible = true;
                    break;
                case ApplicationEvent.RemoteCheckComplete:
                case ApplicationEvent.UpdateDataComplete:
                case ApplicationEvent.GetCommentsComplete:
                case ApplicationEvent.PostCommentComplete:
                case ApplicationEvent.SignInComplete:
                case ApplicationEvent.SignUpComplete:
                case ApplicationEvent.ResetPasswordComplete:
                case ApplicationEvent.RecognitionInitializeComplete:
                case ApplicationEvent.SaveScreenshotOrRecordingComplete:
                case ApplicationEvent.UploadVideoComplete:
                    IsVisible = false;
                    break;
                case ApplicationEvent.UpdateDataProgressChanged:
                    // Data must be a boxed float from 0 to 1, or the cast throws. P0 formats 0.42
                    // as "42 %" or "42%" depending on culture, and trimming both '%' and spaces
                    // leaves "42".
                    Content = ((float) args.Data).ToString("P0").TrimEnd('%', ' ');
                    break;
                // An error hides the mask even if the matching Complete event never arrives.
                case ApplicationEvent.ApplicationErrorRaised:
                    IsVisible = false;
                    break;
                default:
                    break;
            }
        }

    }
}
