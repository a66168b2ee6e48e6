/*
 * Base for view models. It exposes PropertyChanged and PropertyChanging only through explicit
 * interface events backed by private ones. It also ties the object's lifetime to the event
 * dispatcher by subscribing in Awake and unsubscribing in OnDestroy.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;

namespace Ixvalin.ComponentModel {
	[DisallowMultipleComponent]
	public abstract class ViewModel : Configuration.ConfigurableBehaviour, INotifyProperty, INotifyPropertyChanged, INotifyPropertyChanging {
		#region Constructors

		protected ViewModel() {
			
		}

		#endregion

		#region Event Members

		event PropertyEventHandler INotifyPropertyChanged.PropertyChanged {
			add { PropertyChanged += value; }
			remove { PropertyChanged -= value; }
		}
		private event PropertyEventHandler PropertyChanged;

		event PropertyEventHandler INotifyPropertyChanging.PropertyChanging {
			add { PropertyChanging += value; }
			remove { PropertyChanging -= value; }
		}
		private event PropertyEventHandler PropertyChanging;

		protected override void Awake() {
			base.Awake();
			// Overrides of Awake and OnDestroy must call base, or the subscription is skipped or
			// never removed.
			EventDispatcher.SubscribeListener(this, BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
		}

		protected virtual void OnDestroy() {
			EventDispatcher.UnsubscribeListener(this);
		}

		private void OnPropertyChanged(PropertyEventArgs e) {
			if (PropertyChanged != null) PropertyChanged(this, e);
		}

		[JetBrains.Annotations.NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null) {
			OnPropertyChanged(new PropertyEventArgs(property));
		}

		private void OnPropertyChanging(PropertyEventArgs e) {
			if (PropertyChanging != null) PropertyChanging(this, e);
		}

		[JetBrains.Annotations.NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanging(string property) {
			OnPropertyChanging(new PropertyEventArgs(property));
		}

		#endregion
	}
}
