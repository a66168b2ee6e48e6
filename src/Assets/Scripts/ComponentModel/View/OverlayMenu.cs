/*
 * A plain UIView that keeps all default show and hide behavior.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	public sealed class OverlayMenu : UIView
	{
	}
}
