/*
 * A view bound to LocalRecoViewModel that adds no behavior of its own.
 */
using Ixvalin.ComponentModel.Observable;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(LocalRecoViewModel))]
	public class LocalReco : View<LocalRecoViewModel> 
	{
	}
}
