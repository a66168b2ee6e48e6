/*
 * Tints each serialized graphic with the configured loading color in Awake, after the base UIView
 * setup has run.
 */
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	public sealed class LoadingEffect : UIView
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
