/*
 * Keeps a UI list of bookmark rows in step with the view model's observable Bookmarks collection,
 * and shows or hides itself from VuforiaState. When Bookmarks is replaced, the old rows are
 * destroyed and the change handler moves from the old collection to the new one. One prefab
 * instance is then built per bookmark. Later Add and Remove notifications patch the list row by
 * row. The row prefab is either assigned in the inspector or loaded from Resources once and cached
 * in _prefab.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.EventSystem;
using System.Collections;
using Ixvalin.Networking.Policy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(BookmarkListViewModel))]
	public sealed class BookmarkList : UISwipeView<BookmarkListViewModel>
	{
		[SerializeField]
		Content _content;

		[SerializeField]
		LayoutGroup _list;

		[SerializeField]
		GameObject _prefab;

		/// <summary>
		/// The collection currently subscribed to, kept so the handler can be detached when
		/// Bookmarks is replaced.
		/// </summary>
		ObservableCollection<ComponentModel.Bookmark> _bookmarks;

		/// <summary>
		/// An in-boundary rightward swipe hides the linked Content panel; any other swipe does
		/// nothing here.
		/// </summary>
		protected override void OnSwipe (bool inBoundary, bool right)
		{
			if (inBoundary && right)
			{
				_content.Hide ();
			}
		}

		[PropertyChangedCallback("VuforiaState")]
		void OnVuforiaStateChanged (){
			// The list shows only when idle in preview, and Tracking or Tracked hides it; any
			// other state leaves visibility as it is.
			switch (Context.VuforiaState) {
			case VuforiaState.Idle:
				if (Context.IsPreview) {
					Show();
				}
				break;
			case VuforiaState.Tracking:
			case VuforiaState.Tracked:
				Hide();
				break;
			}
		}

		[PropertyChangedCallback("Bookmarks")]
		IEnumerator OnBookmarksChanged ()
		{
			foreach (var child in _list.transform) {
				Destroy (((Transform) child).gameObject);
			}

			// The handler is detached before the swap, so a replaced collection no longer adds or
			// removes rows here.
			if (_bookmarks != null)
				_bookmarks.CollectionChanged -= BookmarksOnCollectionChanged;
			_bookmarks = Context.Bookmarks;

			if (Context.Bookmarks != null)
			{
				Context.Bookmarks.CollectionChanged += BookmarksOnCollectionChanged;

				// An empty collection stays subscribed, so a later Add still builds rows, loading
				// the prefab synchronously if needed.
				if (Context.Bookmarks.Count == 0) { yield break; }

				if (!_prefab) {
					var request = Resources.LoadAsync<GameObject> ("Views/Bookmark");
					yield return request;
					_prefab = request.asset as GameObject;
				}

				if (_prefab) 
				{
					foreach (var bookmark in Context.Bookmarks) 
					{
						var bookmarkObject = Instantiate (_prefab);
						bookmarkObject.transform.SetParent (_list.transform, false);
						bookmarkObject.GetComponent<BookmarkViewModel> ().Bookmark = bookmark;
					}
				}
			}
		}

		void BookmarksOnCollectionChanged (object sender, NotifyCollectionChangedEventArgs args)
		{
			switch (args.Action)
			{
			case NotifyCollectionChangedAction.Add:
				if (!_prefab) {
					_prefab = Resources.Load<GameObject> ("Views/Bookmark");
				}

				foreach (ComponentModel.Bookmark bookmark in args.NewItems) 
				{
					var bookmarkObject = Instantiate (_prefab);
					bookmarkObject.transform.SetParent (_list.transform, false);
					bookmarkObject.GetComponent<BookmarkViewModel> ().Bookmark = bookmark;
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				if (!_prefab) {
					_prefab = Resources.Load<GameObject> ("Views/Bookmark");
				}

				foreach (var child in _list.transform) 
				{
					// Rows are matched by the Bookmark set on their BookmarkViewModel, so removing
					// a bookmark destroys every row bound to it.
					if (args.OldItems.Contains (((Transform) child).GetComponent<BookmarkViewModel> ().Bookmark)) 
					{
						Destroy (((Transform) child).gameObject);
					}
				}
				break;
			default:
				// Any action other than Add or Remove throws.
				throw new System.InvalidOperationException ();
			}
		}
	}
}
