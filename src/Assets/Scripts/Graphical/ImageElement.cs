/*
 * Builds an image element from JSON. The constructor reads an optional source URL and a tint
 * color, which is white when none is given. Load downloads the texture when there is a source,
 * creates a GameObject with a RectTransform and CanvasRenderer under the canvas, and positions it
 * from the base layout values. It then adds a RawImage showing the texture and tint, and lets the
 * element's command attach itself to that image.
 */
using Newtonsoft.Json.Linq;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.Graphical
{
    public sealed class ImageElement : Element
    {
        #region Construction

        public ImageElement(JToken element, Canvas canvas)
            : base(element, canvas)
        {
            JToken source = element.SelectToken("source");
            if (source != null)
            {
                Source = source.Value<string>();
            }

            JToken color = element.SelectToken("color");
            if (color != null)
            {
                Color = ParseColor(color.Value<string>());
            }
            else
            {
                Color = Color.white;
            }
        }

        #endregion

        #region Properties

        public string Source { get; private set; }
        public Color Color { get; private set; }

        public override ElementType Type
        {
            get { return ElementType.Image; }
        }

        #endregion

        #region Loading

        protected override System.Collections.IEnumerator Load()
        {
            Texture2D texture = null;

            if (!string.IsNullOrEmpty(Source))
            {
                using (WWW www = new WWW(Source, true))
                {
                    // With a single download, Progress follows it directly.
                    www.ProgressChanged += delegate(float progress) { Progress = progress; };

                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                        // A failed download ends Load without creating the image, leaving Success
                        // false.
                        yield break;
                    }

                    texture = www.textureNonReadable;
                }
            }

            // The object is named after the element type, here "Image".
            GameObject gameObject = new GameObject(Type.ToString(),
                typeof(RectTransform), typeof(CanvasRenderer));

            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            rectTransform.SetParent(Canvas.transform, false);
            rectTransform.localPosition = Position;
            rectTransform.localRotation = Quaternion.Euler(Rotation);
            rectTransform.sizeDelta = new Vector2(Width, Height);
            rectTransform.localScale = Vector3.one;

            RawImage image = gameObject.AddComponent<RawImage>();
            image.texture = texture;
            image.color = Color;

            // Attaching after the RawImage exists lets a command such as OpenUrlCommand add its
            // tap gesture to this object.
            Command.Attach(image);

            Progress = 1;

            Success = true;
        }

        #endregion
    }
}
