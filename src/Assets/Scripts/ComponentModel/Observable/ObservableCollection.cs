/*
 * A Collection<T> that raises CollectionChanged with one item for each add or remove. Every change
 * passes through InsertItem and RemoveItem. Replacing an item is reported as a Remove and then an
 * Add at the same index. Clear removes from the end, one event per item, so listeners never get a
 * bulk reset. The event arguments place the item in NewItems for Add and in OldItems for Remove,
 * and leave the other list null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixvalin.ComponentModel.Observable
{
	// A list that tells its listeners which items were added or removed (BookmarkListViewModel.Bookmarks, the BookmarkList view).
	public class ObservableCollection<T> : Collection<T>
	{
		/// <summary>
		/// Copies the given items into a new list, so later changes to the source are not seen, and
		/// the initial items raise no events.
		/// </summary>
		public ObservableCollection( IEnumerable<T> items ) : base( new List<T>( items ) ) { }

		public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;

		protected override void InsertItem( int index, T item )
		{
			base.InsertItem( index, item );
			OnCollectionChanged( NotifyCollectionChangedAction.Add, item );
		}

		protected override void RemoveItem( int index )
		{
			T item = this[index];
			base.RemoveItem( index );
			OnCollectionChanged( NotifyCollectionChangedAction.Remove, item );
		}

		protected override void SetItem( int index, T item )
		{
			RemoveItem( index );
			InsertItem( index, item );
		}

		protected override void ClearItems()
		{
			while( Count > 0 )
				RemoveItem( Count - 1 );
		}

		private void OnCollectionChanged( NotifyCollectionChangedAction action, T item )
		{
			if( CollectionChanged != null )
				CollectionChanged( this, new NotifyCollectionChangedEventArgs( action, new[] { item } ) );
		}
	}

	public enum NotifyCollectionChangedAction
	{
		Add,
		Remove
	}

	public class NotifyCollectionChangedEventArgs : EventArgs
	{
		public NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction action, IList items )
		{
			Action = action;
			if( action == NotifyCollectionChangedAction.Add ) NewItems = items;
			else OldItems = items;
		}

		public NotifyCollectionChangedAction Action { get; private set; }

		public IList NewItems { get; private set; }

		public IList OldItems { get; private set; }
	}
}
