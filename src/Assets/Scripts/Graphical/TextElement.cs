/*
 * Turns a JSON text element into a UI block on a world canvas. The constructor reads the text,
 * color, font size and an optional background. The Load coroutine can download a background
 * texture, then creates a RawImage panel at the element's position, rotation and size, with a Text
 * child stretched over it. A failed download logs the error and ends Load before any object is
 * created, so Success stays unset.
 */
using System;
using System.Collections;
using Ixvalin.Networking.Policy;
using WWW = Ixvalin.Networking.Policy.WWW;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Graphical
{
	public sealed class TextElement : Element
	{
		public TextElement(JToken element, Canvas canvas)
			: base(element, canvas)
		{
			var text = element.SelectToken("text");
			if (text != null) this.Text = text.Value<string>();
			var color = element.SelectToken("color");
			// A missing "color" gives white text.
			this.Color = color != null ? ParseColor(color.Value<string>()) : UnityEngine.Color.white;
			var fontsize = element.SelectToken("fontsize");
			if (fontsize != null) this.FontSize = fontsize.ToObject<int>();
			var background = element.SelectToken("background");
			if (background != null)
			{
				var source = background.SelectToken("source");
				// A background "source" wins over a background "color". The white tint makes the
				// RawImage show the downloaded texture untinted. With neither key, BackgroundColor
				// keeps its default of (0,0,0,0), which is a fully transparent panel.
				if (source != null) { this.BackgroundSource = source.Value<string>(); this.BackgroundColor = UnityEngine.Color.white; }
				else
				{
					var backgroundColor = background.SelectToken("color");
					if (backgroundColor != null) this.BackgroundColor = ParseColor(backgroundColor.Value<string>());
				}
			}
		}

		public string Text { get; private set; }

		public UnityEngine.Color Color { get; private set; }

		public int FontSize { get; private set; }

		public string BackgroundSource { get; private set; }

		public UnityEngine.Color BackgroundColor { get; private set; }

		public override ElementType Type { get { return ElementType.Text; } }

		protected override IEnumerator Load()
		{
			Texture2D texture = null;

			if (!string.IsNullOrEmpty(this.BackgroundSource))
			{
				using (var www = new WWW(this.BackgroundSource, true))
				{
					// Download progress feeds the element's Progress until the end of Load sets it
					// to 1.
					www.ProgressChanged += p =>
					{
						this.Progress = p;
					};

					yield return www;

					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.LogError(www.error);
						yield break;
					}

					texture = www.textureNonReadable;
				}
			}

			// The panel is named after the element type, so it is called "Text".
			var imageGameObject = new GameObject(this.Type.ToString(), typeof(RectTransform), typeof(CanvasRenderer));
			
			var rectTransform = imageGameObject.GetComponent<RectTransform>();
			rectTransform.SetParent(this.Canvas.transform, false);
			rectTransform.localPosition = this.Position;
			rectTransform.localRotation = UnityEngine.Quaternion.Euler(this.Rotation);
			rectTransform.sizeDelta = new Vector2(this.Width, this.Height);
			rectTransform.localScale = Vector3.one;

			var image = imageGameObject.AddComponent<RawImage>();
			image.texture = texture;
			image.color = this.BackgroundColor;
			
			// Anchors 0..1 with a zero sizeDelta make the text rect fill its parent exactly, so
			// the text covers the whole Width by Height panel.
			var gameObject = new GameObject("Text", typeof(RectTransform), typeof(CanvasRenderer));
			gameObject.transform.SetParent(rectTransform, false);

			var rect = gameObject.GetComponent<RectTransform>();
			rect.anchorMin = UnityEngine.Vector2.zero;
			rect.anchorMax = UnityEngine.Vector2.one;
			rect.sizeDelta = UnityEngine.Vector2.zero;

			var text = gameObject.AddComponent<UnityEngine.UI.Text>();
			text.color = this.Color;
			text.text = this.Text;

			// A missing or non-positive "fontsize" switches to best fit, which lets Unity size the
			// text to the panel up to 128.
			if (this.FontSize > 0)
			{
				text.fontSize = this.FontSize;
			}
			else
			{
				text.resizeTextForBestFit = true;
				text.resizeTextMaxSize = 128;
			}

			text.alignment = TextAnchor.MiddleCenter;

			var font = Resources.LoadAsync<Font>("Fonts/open-sans/OpenSans-Regular");
			text.font = font.asset as Font;

			Command.Attach(text);

			this.Progress = 1f;
			this.Success = true;
		}
	}
}
