// Stand-in for the UniWebView 2.x web-view plug-in (not its code): pages are fetched over HTTP and what
// a native web view would show is kept as state (LoadedUrl, LoadedText, IsShown) for a run or test to read.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}

public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right
}

public struct UniWebViewMessage
{
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}

public static class UniWebViewHelper
{
    public static int screenHeight
    {
        get { return Screen.height; }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadBeginDelegate OnLoadBegin;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    /// <summary>
    /// This stub never raises OnReceivedMessage or InsetsForScreenOreitation and never reads
    /// insets, whereas UniWebView raises the first for messages a page sends and asks the second
    /// for the view's insets per orientation.
    /// </summary>
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

    private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseProxy = false });

    private readonly List<string> _history = new List<string>();
    private int _index = -1;
    private string _pending;
    private Task<HttpResponseMessage> _request;

    public UniWebViewEdgeInsets insets { get; set; }

    // Stand-in only: what the native view would show.
    public bool ShowsSpinner { get; private set; }
    public bool IsShown { get; private set; }
    public string LoadedUrl { get; private set; }
    public string LoadedText { get; private set; }

    public void SetShowSpinnerWhenLoading(bool show)
    {
        ShowsSpinner = show;
    }

    public void Load(string url)
    {
        _history.RemoveRange(_index + 1, _history.Count - _index - 1);
        _history.Add(url);
        _index = _history.Count - 1;
        Navigate();
    }

    /// <summary>
    /// Unlike UniWebView, which calls finishAction once the show transition has played, this stub
    /// ignores fade, direction and duration and calls finishAction at once, before Show returns.
    /// </summary>
    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        IsShown = true;
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public bool CanGoBack()
    {
        return _index > 0;
    }

    public bool CanGoForward()
    {
        return _index < _history.Count - 1;
    }

    public void GoBack()
    {
        if (CanGoBack())
        {
            _index--;
            Navigate();
        }
    }

    public void GoForward()
    {
        if (CanGoForward())
        {
            _index++;
            Navigate();
        }
    }

    public void Reload()
    {
        if (_index >= 0)
        {
            Navigate();
        }
    }

    // Stand-in only: the user asks to close the page (the device's back key); the view goes if the app agrees.
    public void RequestClose()
    {
        if (OnWebViewShouldClose == null || OnWebViewShouldClose(this))
        {
            IsShown = false;
            Destroy(this);
        }
    }

    private void Navigate()
    {
        _pending = _history[_index];
        _request = Http.GetAsync(_pending);
        if (OnLoadBegin != null)
        {
            OnLoadBegin(this, _pending);
        }
    }

    // Native callbacks reach the app on the main thread, in a later frame.
    private void Update()
    {
        if (_request == null || !_request.IsCompleted)
        {
            return;
        }
        Task<HttpResponseMessage> request = _request;
        _request = null;
        string error = null;
        if (request.IsFaulted)
        {
            error = request.Exception.GetBaseException().Message;
        }
        else if (!request.Result.IsSuccessStatusCode)
        {
            error = string.Format("{0} {1}", (int)request.Result.StatusCode, request.Result.ReasonPhrase);
        }
        else
        {
            LoadedUrl = _pending;
            LoadedText = request.Result.Content.ReadAsStringAsync().Result;
        }
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, error == null, error);
        }
    }

    private void OnDestroy()
    {
        IsShown = false;
        _request = null;
    }
}
