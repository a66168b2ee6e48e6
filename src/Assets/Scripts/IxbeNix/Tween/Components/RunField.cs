/*
 * On each runner update, writes a fixed value into a public instance field found by name on the
 * component's runtime type. The field and value are read once at Build: an unknown name throws
 * ArgumentException there, and later edits need a Rebuild.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace IxbeNix.Tween.Components {
	[AddComponentMenu("FlexiTween/Run Field")]
	public sealed class RunField : RunMember {
		[SerializeField]
		private ValueObject _value;

		protected override bool IsValid {
			get { return component && !string.IsNullOrEmpty(member); }
		}

		protected override FlexiTween.Runner Build() {
			var handler = GetHandler();
			return new FlexiTween.Runner().AddUpdate((runnable, deltaTime) => handler());
		} 

		private Action GetHandler() {
			const BindingFlags flags = BindingFlags.Public
				| BindingFlags.Instance;
			var field = component.GetType().GetField(member, flags);
			if (field == null) throw new ArgumentException();
			var value = _value.Value;
			var target = component;
			return () => field.SetValue(target, value);
		}
	}
}
