/*
 * Does the same tinting as LoadingEffect for a view bound to LoadingSceneViewModel: after base
 * Awake, each serialized graphic takes the configured loading color.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.Configuration;
using IxbeNix.Tween;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(LoadingSceneViewModel))]
	public sealed class LoadingEffect3D : UIView<LoadingSceneViewModel> 
	{
		[Configurable("interface.loading.color")]
		Color _color;

		[SerializeField]
		Graphic[] _graphics;

		protected override void Awake ()
		{
			base.Awake ();

			foreach (Graphic graphic in _graphics) {
				graphic.color = _color;
			}
		}
	}
}
