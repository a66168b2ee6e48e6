/*
 * Flag values that combine: DynamicInvoke together with Coroutine gives 3.
 */
using System;

namespace Ixvalin.ComponentModel.Observable
{
	[Flags]
	public enum BindingLevel
	{
		DynamicInvoke = 1,
		Coroutine = 2
	}
}
