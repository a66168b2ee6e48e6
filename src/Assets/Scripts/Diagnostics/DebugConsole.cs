/*
 * Optional on-device log viewer. When enabled by configuration, it installs itself as Unity's log
 * handler and forwards every message to the handler it replaced. It keeps a bounded queue of
 * distinct entries, rendered as colored rich text in a scrollable overlay built at Start. Repeated
 * messages raise the count of the existing entry instead of adding a line, and a three-finger tap
 * shows or hides the overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Ixvalin.Diagnostics {
	[RequireComponent(typeof (Canvas))]
	public sealed class DebugConsole : MonoBehaviour, ILogHandler {
		/// <summary>
		/// One distinct message. Equality and hash cover level, text and trace but not count, so a
		/// lookup matches a repeat whatever its count.
		/// </summary>
		private class Log {
			private LogType _level;
			private string _content;
			private string _trace;

			public int count;
			public Log(LogType level, string content) {
				_level = level;
				_content = content;
				count = 1;
			}

			public Log(LogType level, string content, string trace) {
				_level = level;
				_content = content;
				_trace = trace;
				count = 1;
			}

			private bool Equals(Log other) {
				return _level == other._level && string.Equals(_content, other._content) && string.Equals(_trace, other._trace);
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				if (obj.GetType() != GetType()) return false;
				return Equals((Log) obj);
			}

			public override int GetHashCode() {
				unchecked {
					int hashCode = (int) _level;
					// Level, content and trace are combined by multiply-and-XOR; unchecked lets
					// the multiplication wrap instead of throwing.
					hashCode = (hashCode*397) ^ (_content != null ? _content.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ (_trace != null ? _trace.GetHashCode() : 0);
					return hashCode;
				}
			}

			public override string ToString() {
				// Errors show red, exceptions blue with their stack trace, and every other level
				// yellow; the bracket holds the repeat count.
				if (_level == LogType.Error) return string.Format("<color=red>{0} [{1}]</color>", _content, count);
				if (_level == LogType.Exception) return string.Format("<color=blue>{0} [{1}]\r\n{2}</color>", _content, count, _trace);
				return string.Format("<color=yellow>{0} [{1}]</color>", _content, count);
			}
		}

		private GameObject _panel;
		private Text _text;
		private readonly Queue<Log> _logs = new Queue<Log>();

		[Configurable("developer.debug.enabled")] private bool _debug;
		[Configurable("developer.debug.maxlog")] private int _maxlog;
		[SerializeField] private LayoutElement _developer;
		private ILogHandler _previous;

		private void Awake() {
			// Configuration is applied first because _debug decides whether the component, the
			// developer element and the handler swap are active at all.
			ConfigurationManager.Config(this, false);
			enabled = _debug;
			if (_developer) _developer.gameObject.SetActive(_debug);
			if (!enabled) return;
			_previous = Debug.logger.logHandler;
			Debug.logger.logHandler = this;
		}

		private void OnDestroy() {
			// Restores the previous handler only if nothing has replaced this one since.
			if (Debug.logger.logHandler == this) Debug.logger.logHandler = _previous;
		}

		private void Start() {
			var canvas = GetComponent<Canvas>();
			_panel = new GameObject("--DebugConsole--");
			var root = _panel.AddComponent<RectTransform>();
			// Stretched to fill the canvas and drawn last so it sits over the other UI.
			root.SetParent(canvas.transform, false);
			root.SetAsLastSibling();
			root.anchorMin = Vector2.zero;
			root.anchorMax = Vector2.one;
			root.sizeDelta = Vector2.zero;

			var image = _panel.AddComponent<Image>();
			// Half-transparent black backdrop; as a raycast target it also keeps touches from
			// reaching the UI behind it.
			image.color = new Color32(0, 0, 0, 128);
			image.raycastTarget = true;

			var scroll = _panel.AddComponent<ScrollRect>();
			scroll.horizontal = false;
			scroll.vertical = true;

			var viewport = new GameObject("Viewport", typeof (CanvasRenderer)).AddComponent<RectTransform>();
			viewport.SetParent(root, false);
			viewport.anchorMin = Vector2.zero;
			viewport.anchorMax = Vector2.one;
			// Stretched anchors with a size of -40 leave a 20-unit margin on every side, and
			// RectMask2D clips text outside it.
			viewport.sizeDelta = -40*Vector2.one;
			viewport.gameObject.AddComponent<RectMask2D>();

			var content = new GameObject("Content").AddComponent<RectTransform>();
			content.SetParent(viewport, false);
			content.anchorMin = Vector2.zero;
			content.anchorMax = Vector2.one;
			content.pivot = new Vector2(0.5f, 1f);
			// The top pivot plus the fitter make the content grow downward to the text's preferred
			// height, which the ScrollRect then scrolls.
			content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			content.sizeDelta = Vector2.zero;

			var text = content.gameObject.AddComponent<Text>();
			text.text = string.Empty;
			text.fontSize = 36;
			text.alignment = TextAnchor.UpperLeft;
			text.raycastTarget = true;
			text.color = Color.white;
			text.font = Font.CreateDynamicFontFromOSFont("Arial", 36);

			scroll.content = content;
			scroll.viewport = viewport;

			var layer = LayerMask.NameToLayer("UI");
			scroll.gameObject.layer = layer;
			viewport.gameObject.layer = layer;
			content.gameObject.layer = layer;

			_text = text;
			// Built hidden; Update toggles it.
			_panel.gameObject.SetActive(false);
		}

		private void Update() {
			// Toggles only when all three touches end in the same frame.
			if (Input.touchCount == 3) {
				if (Input.GetTouch(0).phase == TouchPhase.Ended) {
					if (Input.GetTouch(1).phase == TouchPhase.Ended) {
						if (Input.GetTouch(2).phase == TouchPhase.Ended) {
							_panel.gameObject.SetActive(!_panel.gameObject.activeSelf);
						}
					}
				}
			}
		}

		#region Implementation of ILogHandler

		public void LogFormat(LogType logType, Object context, string format, params object[] args) {
			if (_previous != null) _previous.LogFormat(logType, context, format, args);
			var newLog = new Log(logType, string.Format(format, args));
			// Searches the whole queue, so a repeat of an old message bumps that earlier entry and
			// keeps its place.
			var log = _logs.FirstOrDefault(l => l.Equals(newLog));
			if (log != null) log.count++;
			else _logs.Enqueue(newLog);
			while (_logs.Count > _maxlog && _logs.Count > 0) _logs.Dequeue();
			// Rebuilds the whole text on every message, one entry per line.
			if (_text) _text.text = _logs.Select(l => l.ToString()).Aggregate((a, b) => a + Environment.NewLine + b);
		}

		public void LogException(Exception exception, Object context) {
			if (_previous != null) _previous.LogException(exception, context);
			// Exceptions match on message and stack trace, so the same message from another call
			// site becomes a separate entry.
			var newLog = new Log(LogType.Exception, exception.Message, exception.StackTrace);
			var log = _logs.FirstOrDefault(l => l.Equals(newLog));
			if(log != null) log.count++;
			else _logs.Enqueue(newLog);
			while (_logs.Count > _maxlog && _logs.Count > 0) _logs.Dequeue();
			if (_text) _text.text = _logs.Select(l => l.ToString()).Aggregate((a, b) => a + Environment.NewLine + b);
		}

		#endregion
	}
}
