/*
 * Wires a target object's attributed callback methods to a source's property events, and keeps a
 * static registry of these bindings. BindProperties makes one PropertyBindingGroup per target. The
 * group reflects over the target for callbacks, subscribes to whichever of the changing and
 * changed events the source supports, and forwards each event to the matching subscribers.
 * UnbindProperties detaches the handlers of the groups for a target and drops them from the
 * registry. Until then the registry keeps each group alive, and the source keeps invoking the
 * target's callbacks.
 */
using System.Collections.Generic;

namespace Ixvalin.ComponentModel.Observable
{
	public static class PropertyDispatcher
	{
		/// <summary>
		/// Shared by all callers and not synchronized; it holds at most one group per target,
		/// compared by reference.
		/// </summary>
		private static readonly List<PropertyBindingGroup> Bindings = new List<PropertyBindingGroup>();

		public static void BindProperties<T>( this IContextProvider<T> provider, BindingLevel level )
			where T : INotifyPropertyChanged, INotifyPropertyChanging
		{
			// The context is cast explicitly to INotifyProperty, so it must also implement that
			// interface or the cast throws.
			BindProperties( provider, (INotifyProperty)provider.Context, level );
		}

		public static void BindProperties<T>( T target, INotifyProperty source, BindingLevel level )
			where T : class
		{
			// A second bind for a target already in the list is ignored, even with a different
			// source or level; unbind first to rebind.
			if( !Bindings.Exists( binding => ReferenceEquals( binding.Target, target ) ) )
				Bindings.Add( new PropertyBindingGroup( target, source, level ) );
		}

		public static void UnbindProperties<T>( this T target )
			where T : INotifyProperty
		{
			// Handlers are detached before the groups leave the list, so no later source event
			// reaches these groups.
			foreach( var group in Bindings.FindAll( binding => ReferenceEquals( binding.Target, target ) ) )
				group.Unbind();
			Bindings.RemoveAll( binding => ReferenceEquals( binding.Target, target ) );
		}
	}

	internal sealed class PropertyBindingGroup
	{
		private readonly INotifyProperty _source;
		private readonly PropertySubscriberCollection _changing, _changed;
		private readonly object _target;

		public PropertyBindingGroup( object target, INotifyProperty source, BindingLevel level )
		{
			_target = target;

			_source = source;

			// Each event is hooked only if the source implements it, and its subscriber collection
			// is built only then; the other collection stays null but its handler is never
			// attached.
			if( source is INotifyPropertyChanging )
			{
				_changing = target.GetPropertyChangingNotifications( level );

				( (INotifyPropertyChanging)source ).PropertyChanging += OnChanging;
			}

			if( source is INotifyPropertyChanged )
			{
				_changed = _target.GetPropertyChangedNotifications( level );

				( (INotifyPropertyChanged)source ).PropertyChanged += OnChanged;
			}
		}

		public object Target { get { return _target; } }

		private void OnChanging( object sender, PropertyEventArgs args )
		{
			_changing.Notify( args );
		}

		private void OnChanged( object sender, PropertyEventArgs args )
		{
			_changed.Notify( args );
		}

		/// <summary>
		/// The finalizer also detaches the handlers if the group is ever collected.
		/// </summary>
		~PropertyBindingGroup()
		{
			Unbind();
		}

		public void Unbind()
		{
			if( _source is INotifyPropertyChanging )
				( (INotifyPropertyChanging)_source ).PropertyChanging -= OnChanging;
			if( _source is INotifyPropertyChanged )
				( (INotifyPropertyChanged)_source ).PropertyChanged -= OnChanged;
		}
	}
}
