/*
 * Full-screen in-app browser view driven by the view model's Url property. A non-empty Url creates
 * and wires a UniWebView on first use, loads the address and shows the view, while an empty Url
 * hides it. Hiding slides the panel down and destroys the web view, so the next Url builds it
 * again. The back, forward and refresh buttons stay disabled while a page loads, and are set from
 * the web view's history once loading succeeds. A load failure or the web view's own close request
 * sends CloseWebBrowser instead of closing directly.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using IxbeNix.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
    [RequireComponent(typeof(WebBrowserViewModel))]
    public sealed class WebBrowser : UIView<WebBrowserViewModel>
    {
        [SerializeField]
        private RectTransform _header;

        [SerializeField]
        private RectTransform _footer;

        [SerializeField]
        private Button _backward;

        [SerializeField]
        private Button _forward;

        [SerializeField]
        private Button _refresh;

        /// <summary>
        /// Null until the first non-empty Url, and null again after each hide.
        /// </summary>
        private UniWebView _webView;

        private UniWebViewEdgeInsets OnInsetsForScreenOreitation(UniWebView webView,
            UniWebViewOrientation orientation)
        {
            // Converts header and footer heights from canvas units to screen pixels so the web
            // view fits between them. Example: screen height 1920 over canvas height 960 gives
            // ratio 2, so a 60-unit header becomes a top inset of 120; the casts truncate.
            var ratio = UniWebViewHelper.screenHeight / Canvas.GetComponent<RectTransform>().rect.height;
            var top = ratio * _header.rect.height;
            var bottom = ratio * _footer.rect.height;
            return new UniWebViewEdgeInsets((int) top, 0, (int) bottom, 0);
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
        }

        private bool OnWebViewShouldClose(UniWebView webView)
        {
            CloseWebBrowser();
            // Returning false keeps the web view from closing itself; closing goes through the
            // command instead.
            return false;
        }

        private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            if(!success)
            {
                // A failed load is logged and the browser asks to be closed.
                Debug.LogError(errorMessage);
                CloseWebBrowser();
                return;
            }

            // The native view is shown only after a page has loaded successfully.
            _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);

            // Back and forward follow the web view's history; refresh is always enabled after a
            // load.
            _backward.interactable = webView.CanGoBack();
            _forward.interactable = webView.CanGoForward();
            _refresh.interactable = true;
        }

        private void OnLoadBegin(UniWebView webView, string loadingUrl)
        {
            // The buttons are disabled while a page loads.
            _backward.interactable = false;
            _forward.interactable = false;
            _refresh.interactable = false;
        }

        protected override void OnShow(float duration, EasingCurve.EaseType easeType)
        {
            base.OnShow(duration, easeType);

            // Slides the panel up into place while the base class handles alpha and raycasts; the
            // buttons wait for a completed load.
            FlexiTween.TweenAlignmentTo(RectTransform, FlexiTween.VerticalAlignment.TopOnTop)
                .SetDuration(duration)
                .SetEase(easeType)
                .StartWith(this);

            _backward.interactable = false;
            _forward.interactable = false;
            _refresh.interactable = false;
        }

        protected override void OnHide(float duration, EasingCurve.EaseType easeType)
        {
            base.OnHide(duration, easeType);

            // Slides the panel down below the bottom edge.
            FlexiTween.TweenAlignmentTo(RectTransform, FlexiTween.VerticalAlignment.TopOnBottom)
                .SetDuration(duration)
                .SetEase(easeType)
                .StartWith(this);

            if(_webView)
            {
                // Destroying the component discards the native view, and nulling the field makes
                // the next Url change create and subscribe a new one.
                Destroy(_webView);
                _webView = null;
            }

            _backward.interactable = false;
            _forward.interactable = false;
            _refresh.interactable = false;
        }

        /// <summary>
        /// Runs when Context.Url changes, through the property binding set up in
        /// UIView&lt;TViewModel&gt;.Awake.
        /// </summary>
        [PropertyChangedCallback("Url")]
        private void OnUrlChanging()
        {
            // Setting an empty or null Url is the way to hide the browser.
            if(string.IsNullOrEmpty(Context.Url))
            {
                Hide();
                return;
            }

            if(!_webView)
            {
                // An existing UniWebView on the GameObject is reused if present; handlers are
                // attached only at this point of creation.
                _webView = GetComponent<UniWebView>() ? GetComponent<UniWebView>() : gameObject.AddComponent<UniWebView>();
                _webView.OnLoadBegin += OnLoadBegin;
                _webView.OnLoadComplete += OnLoadComplete;
                _webView.OnWebViewShouldClose += OnWebViewShouldClose;
                _webView.OnReceivedMessage += OnReceivedMessage;
                _webView.InsetsForScreenOreitation += OnInsetsForScreenOreitation;
                _webView.SetShowSpinnerWhenLoading(true);

                // Same inset calculation as OnInsetsForScreenOreitation, applied once at creation;
                // the callback recomputes it when the web view asks.
                float ratio = UniWebViewHelper.screenHeight/Canvas.GetComponent<RectTransform>().rect.height;
                float top = ratio*_header.rect.height;
                float bottom = ratio*_footer.rect.height;
                _webView.insets = new UniWebViewEdgeInsets((int) top, 0, (int) bottom, 0);
            }

            _webView.Load(Context.Url);

            // Show replays the slide only when the view is hidden, so loading a new Url while open
            // keeps the panel in place.
            Show();
        }

        public void Backward()
        {
            // Does nothing before a web view exists or after a hide has destroyed it.
            if(_webView)
                _webView.GoBack();
        }

        public void Forward()
        {
            if(_webView)
                _webView.GoForward();
        }

        public void Reload()
        {
            if(_webView)
                _webView.Reload();
        }

        public void CloseWebBrowser()
        {
            // Sends a command rather than hiding directly; the view hides itself only when Url
            // becomes empty.
            EventDispatcher.SendCommand(this, ApplicationCommand.CloseWebBrowser);
        }

        public void Open(string url)
        {
            // Does not load the address itself; it sends OpenUrl with the address for the
            // command's handler.
            EventDispatcher.SendCommand(this, ApplicationCommand.OpenUrl, url);
        }
    }
}
