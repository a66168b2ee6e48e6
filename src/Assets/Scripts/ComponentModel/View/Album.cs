/*
 * List entry for an album that mirrors the view model's album details, thumbnail and selection
 * state into UI elements, and sends a switch command when chosen.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent( typeof( AlbumViewModel ) )]
	public sealed class Album : View<AlbumViewModel>
	{
		[SerializeField]
		private Button _button;

		[SerializeField]
		private RawImage _thumb;

		[SerializeField]
		private Text _albumTitle, _imageTitle, _userName;

		[SerializeField]
		private Toggle _toggle;

		[PropertyChangedCallback( "Album" )]
		private void OnAlbumChanged()
		{
			// Reads the image and user from the album, so both must be set whenever Album changes.
			_albumTitle.text = Context.Album.Name;
			_imageTitle.text = Context.Album.Image.Name;
			_userName.text = Context.Album.User.Name;
		}

		[PropertyChangedCallback( "ThumbTexture" )]
		private void OnThumbChanged()
		{
			_thumb.texture = Context.ThumbTexture;
		}

		[PropertyChangedCallback( "IsSelected" )]
		private void OnSelectionStateChanged()
		{
			// The selected entry's button is disabled, so the current album cannot be switched to
			// again.
			_toggle.isOn = Context.IsSelected;
			_button.interactable = !Context.IsSelected;
		}

		public void Switch()
		{
			// The album object is sent as the command payload.
			EventDispatcher.SendCommand<ApplicationCommand>( this, ApplicationCommand.SwitchAlbum, Context.Album );
		}
	}
}
