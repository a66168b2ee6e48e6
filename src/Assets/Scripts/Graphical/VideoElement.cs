/*
 * Places a video player prefab on a 2D scene canvas and gives it a locally cached copy of the
 * element's source. Load first looks up the cache and downloads the source only on a miss. It then
 * asks the cache again for the file path and instantiates the "Views/VideoPlayer" prefab at the
 * element's position, rotation and size. Autoplay and loop default to false.
 */
using System.Collections;
using Ixvalin.ComponentModel;
using Ixvalin.Networking.Policy;
using WWW = Ixvalin.Networking.Policy.WWW;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Ixvalin.Graphical
{
	public sealed class VideoElement : Element
	{
		public VideoElement(JToken element, Canvas canvas)
			: base(element, canvas)
		{
			var source = element.SelectToken("source");
			if (source != null) this.Source = source.Value<string>();

			var autoPlay = element.SelectToken("autoplay");
			if (autoPlay != null) this.AutoPlay = autoPlay.Value<bool>();
			
			var loop = element.SelectToken("loop");
			if (loop != null) this.Loop = loop.Value<bool>();
		}

		public string Source { get; private set; }

		public bool AutoPlay { get; private set; }

		public bool Loop { get; private set; }

		public override ElementType Type { get { return ElementType.Video; } }

		protected override IEnumerator Load()
		{
			string file = null;

			// An empty source only warns: the player is still created, left without a file, and
			// the element still reports Success.
			if (string.IsNullOrEmpty(this.Source))
			{
				Debug.LogWarning("Empty source url");
			}
			else if (!WWW.GetCacheUrl(this.Source, out file))
			{
				using (var www = new WWW(this.Source, true))
				{
					www.ProgressChanged += p => this.Progress = p;

					yield return www;

					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.LogError(www.error);
						yield break;
					}

					// The path always comes from the cache lookup. If the cache does not hold the
					// download, Load ends without Success.
					if (!WWW.GetCacheUrl(this.Source, out file))
					{
						Debug.LogError("failed to retrieve " + this.Source);
						yield break;
					}
				}
			}

			var request = Resources.LoadAsync<GameObject>("Views/VideoPlayer");
			yield return request;

			// The prefab must carry a RectTransform and a VideoPlayerViewModel, both read next.
			var gameObject = GameObject.Instantiate((GameObject)request.asset);

			var rectTransform = gameObject.GetComponent<RectTransform>();
			rectTransform.SetParent(this.Canvas.transform, false);
			rectTransform.localPosition = this.Position;
			rectTransform.localRotation = UnityEngine.Quaternion.Euler(this.Rotation);
			rectTransform.sizeDelta = new Vector2(this.Width, this.Height);
			rectTransform.localScale = Vector3.one;

			if (!string.IsNullOrEmpty(file))
			{
				var player = gameObject.GetComponent<VideoPlayerViewModel>();
				player.Load(file, this.AutoPlay, this.Loop);
			}

			// finalize
			this.Progress = 1f;
			this.Success = true;
		}
	}
}
