/*
 * A UIView whose transitions leave alpha untouched and set raycast blocking before both showing
 * and hiding.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvalin.ComponentModel.View
{
	public sealed class Dock : UIView
	{
		protected override UIView.AlphaType AlphaTransition 
		{
			get { return UIView.AlphaType.Ignore; }
		}

		protected override UIView.BlockRaycastType BlockRaycasts 
		{
			get { return UIView.BlockRaycastType.BeforeShowBeforeHide; }
		}
	}
}
