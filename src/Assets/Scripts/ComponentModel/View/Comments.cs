/*
 * A comment panel that rebuilds its rows from the Items array, shows their count and downloads a
 * cover image. Opening and closing it send commands to pause or resume the camera, and Submit
 * sends the typed comment. Every Items change clears the input field and all existing rows before
 * new rows are built.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking.Policy;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(CommentsViewModel))]
	public sealed class Comments : UIView<CommentsViewModel>
	{
		[SerializeField]
		LayoutGroup _list;

		[SerializeField]
		InputField _input;

		[SerializeField]
		Text _count;

		[SerializeField]
		RawImage _image;

		/// <summary>
		/// The row prefab is loaded from Resources on the first non-empty Items and then reused.
		/// </summary>
		GameObject _prefab;

		/// <summary>
		/// The last downloaded cover, destroyed when a new download replaces it.
		/// </summary>
		Texture2D _cover;

		[PropertyChangedCallback("Items")]
		IEnumerator OnItemsChanged ()
		{
			_input.text = string.Empty;

			foreach (var child in _list.transform) {
				Destroy (((Transform) child).gameObject);
			}

			if (Context.Items == null || Context.Items.Length == 0) 
			{
				_count.text = "0";
				yield break;
			}

			_count.text = Context.Items.Length.ToString ();

			if (!_prefab) {
				var request = Resources.LoadAsync<GameObject> ("Views/Comment");
				yield return request;
				_prefab = request.asset as GameObject;
			}

			if (_prefab) 
			{
				foreach (var item in Context.Items) 
				{
					var comment = Instantiate (_prefab);
					comment.transform.SetParent (_list.transform, false);
					// Each row moves to the top, so rows appear in reverse array order: [A, B, C]
					// lists C, B, A.
					comment.transform.SetAsFirstSibling ();
					comment.GetComponent<CommentViewModel> ().Item = item;
				}
			}
		}

		[PropertyChangedCallback("Cover")]
		IEnumerator OnCoverChanged ()
		{
			if (!string.IsNullOrEmpty (Context.Cover)) {
				using (var www = new Ixvalin.Networking.Policy.WWW (Context.Cover, true)) {
					yield return www;
					if (!string.IsNullOrEmpty (www.error)) {
						Debug.LogError (www.error);
					} else {
						if (_cover)
							Destroy (_cover);
						_image.texture = _cover = www.texture;
						// The 1f forces float division; an 800 by 600 image gives an aspect ratio
						// of 1.333.
						_image.GetComponent<AspectRatioFitter> ().aspectRatio = 1f * _image.texture.width / _image.texture.height;
                    }
				}
            }
		} 

		public void Open ()
		{
			this.SendCommand (ApplicationCommand.PauseCamera);
			Show ();
		}

		public void Close ()
		{
			this.SendCommand (ApplicationCommand.ResumeCamera);
			Hide ();
		}

		public void Submit ()
		{
			// Empty input sends nothing.
			if (!string.IsNullOrEmpty (_input.text)) {
				this.SendCommand (ApplicationCommand.SubmitComment, _input.text);
			}
		}
	}
}
