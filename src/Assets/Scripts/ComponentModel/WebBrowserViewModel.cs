/*
 * Holds the URL of an in-app browser, driven by commands. Opening a non-empty URL sets it and
 * queues Paused; closing clears it and queues Resumed, so other listeners suspend while the page
 * is open.
 */
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel {
	public sealed class WebBrowserViewModel : ViewModel, IEventSource<ApplicationEvent> {
		#region Fields

		private string _url;

		#endregion

		#region Properties

		public string Url {
			get { return _url; }
			set {
				if (value == _url) return;
				_url = value;
				OnPropertyChanged("Url");
			}
		}

		#endregion

		#region Custom Event Handlers

		[EventCallback(ApplicationCommand.OpenUrl)]
		private void OnOpenUrl(string url) {
			if (string.IsNullOrEmpty(url)) return;
			Url = url;
			EventDispatcher.QueueEvent(this, ApplicationEvent.Paused);
		}

		[EventCallback(ApplicationCommand.CloseWebBrowser)]
		private void OnBrowserClose() {
			Url = null;
			EventDispatcher.QueueEvent(this, ApplicationEvent.Resumed);
		}

		#endregion
	}
}
