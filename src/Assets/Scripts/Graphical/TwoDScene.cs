/*
 * Builds a flat world-space canvas from a 2D scene's JSON and fills it with image, text, audio and
 * video elements, chosen by each entry's "type". The constructor creates the canvas, hidden and
 * not touchable, along with the element objects. Load then runs every element's loading, either
 * one after another or as parallel coroutines on the MonoBehaviour, and stops at the first
 * failure. Only when all elements succeed does it fade the canvas in, enable touches and attach
 * TwoDSceneViewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixvalin.ComponentModel;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Graphical
{
	public sealed class TwoDScene : Scene
	{
		private readonly MonoBehaviour _behaviour;

		private readonly Canvas _canvas;

		/// <summary>
		/// Only this constructor keeps a MonoBehaviour, which Load needs to run elements
		/// concurrently. The Transform-only constructor leaves _behaviour null and forces
		/// sequential loading.
		/// </summary>
		public TwoDScene(JToken scene, MonoBehaviour parent)
			: this(scene, parent.transform)
		{
			_behaviour = parent;
		}

		public TwoDScene(JToken scene, Transform parent)
			: base(scene, parent)
		{
			var width = scene.SelectToken("width");
			if (width != null) this.Width = width.Value<int>();

			var height = scene.SelectToken("height");
			if (height != null) this.Height = height.Value<int>();

			var elements = scene.SelectToken("elements");
			// Without elements no canvas is created and Elements stays null, so Load does nothing
			// and Unload finds no canvas to destroy.
			if (elements == null)
			{
				// ignore
				return;
			}

			var tokens = elements.ToObject<JToken[]>();
			if (tokens.Length == 0)
			{
				// ignore
				return;
			}

			var gameObject = new GameObject(this.Category.ToString(), typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasGroup));
			
			_canvas = gameObject.GetComponent<Canvas>();
			_canvas.renderMode = RenderMode.WorldSpace;
			_canvas.worldCamera = UnityEngine.Camera.main;
			
			var caster = gameObject.GetComponent<GraphicRaycaster>();
			caster.blockingObjects = GraphicRaycaster.BlockingObjects.All;

			var rect = gameObject.GetComponent<RectTransform>();
			gameObject.transform.SetParent(parent, false);
			rect.localPosition = Vector3.zero;
			rect.sizeDelta = new Vector2(this.Width, this.Height);
			// Scales the canvas so its longer side spans one world unit: 1920 by 1080 gives a
			// scale of 1/1920. The inner Max with 1 keeps a missing width and height (both 0) from
			// dividing by zero.
			rect.localScale = Vector3.one / Mathf.Max(Mathf.Max(this.Width, this.Height), 1);
			// A 90 degree turn about X lays the canvas flat.
			rect.localRotation = UnityEngine.Quaternion.Euler(90, 0, 0);

			var group = _canvas.GetComponent<CanvasGroup>();
			// The canvas stays invisible and lets raycasts through until Load has finished every
			// element and faded it in.
			group.alpha = 0;
			group.blocksRaycasts = false;
			
			var image = gameObject.AddComponent<RawImage>();
			image.color = UnityEngine.Color.clear;

			this.Elements = tokens.Select(token =>
			{
				var kind = token.SelectToken("type");
				if (kind == null)
				{
					throw new ArgumentNullException();
				}

				// Json.NET converts the "type" value to ElementType. A missing "type", or any type
				// other than the four below, makes the constructor throw, because ToArray runs the
				// selector at once.
				switch (kind.ToObject<ElementType>())
				{
					case ElementType.Image:
						return (Element)new ImageElement(token, _canvas);
					case ElementType.Text:
						return new TextElement(token, _canvas);
					case ElementType.Audio:
						return new AudioElement(token, _canvas);
					case ElementType.Video:
						return new VideoElement(token, _canvas);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}).ToArray();
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public Element[] Elements { get; private set; }

		public override SceneCategory Category { get { return SceneCategory.TwoD; } }

		public override float Progress
		{
			// Averages the element progresses: two elements at 1 and 0.5 give 0.75. No elements
			// gives 0.
			get { return this.Elements == null || this.Elements.Length == 0 ? 0f : this.Elements.Sum(element => element.Progress) / this.Elements.Length; }
		}

		public override void Unload()
		{
			// Unity's overloaded bool test also treats an already destroyed canvas as absent.
			if (_canvas) UnityEngine.Object.Destroy(_canvas.gameObject);
		}

		protected override IEnumerator Load()
		{
			if (this.Elements != null && this.Elements.Length > 0)
			{
				if (!_behaviour || this.Elements.Length == 1)
				{
					// elements are loaded one after another
					yield return this.Elements.GetEnumerator();

					// On this path failure is checked only after the whole sequence has been
					// yielded. An element that finished without Success ends Load with no fade-in
					// and no Success.
					if (this.Elements.Any(element => element.IsDone && !element.Success)) // check any failures
					{
						yield break;
					}
				}
				else
				{
					// elements are loaded concurrently
					var coroutines = this.Elements.Select(element => _behaviour.StartCoroutine(element)).ToList();

					// Polls once per frame until every element reports IsDone.
					while (this.Elements.Any(element => !element.IsDone))
					{
						yield return null;

						if (this.Elements.Any(element => element.IsDone && !element.Success)) // check any failures
						{
							// abort all coroutines
							foreach (var coroutine in coroutines)
							{
								if (coroutine != null)
								{
									_behaviour.StopCoroutine(coroutine);
								}
							}

							yield break;
						}
					}
				}

				yield return IxbeNix.Tween.FlexiTween.TweenAlphaTo(_canvas.GetComponent<CanvasGroup>(), 1)
					.SetDuration(0.5f)
					.SetEase(IxbeNix.Tween.EasingCurve.EaseType.EaseInSine)
			.AddEnd(a =>
				{
					// Touch input is only enabled when the fade-in finishes.
					_canvas.GetComponent<CanvasGroup>().blocksRaycasts = true; // start being touched
				});

				_canvas.gameObject.AddComponent<TwoDSceneViewModel>();

				this.Success = true;
			}
		}
	}
}
