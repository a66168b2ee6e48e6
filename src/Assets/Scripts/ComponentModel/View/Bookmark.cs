/*
 * List entry for a saved bookmark that shows its name, date and thumbnail from the view model, and
 * sends a preview command with the bookmark when activated.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent( typeof( BookmarkViewModel ) )]
	public sealed class Bookmark : View<BookmarkViewModel>
	{
		[SerializeField]
		private RawImage _thumbImage;

		[SerializeField]
		private Text _title;

		[SerializeField]
		private Text _datetime;

		[PropertyChangedCallback( "Bookmark" )]
		private void OnBookmarkChanged()
		{
			_title.text = Context.Bookmark.Name;
			// Shows only the year, month and day, each zero-padded.
			_datetime.text = Context.Bookmark.DateTime.ToString( "yyyy-MM-dd" );
		}

		[PropertyChangedCallback( "ThumbTexture" )]
		private void OnThumbChanged()
		{
			Texture2D texture = Context.ThumbTexture;

			_thumbImage.texture = texture;
			// The texture is assigned even when missing, which clears the image, but the aspect
			// ratio is then left unchanged.
			if( !texture ) return;

			// Multiplying by 1f forces float division: a 400 by 300 thumbnail gives 1.333 rather
			// than the integer result 1.
			_thumbImage.GetComponent<AspectRatioFitter>().aspectRatio = 1f * texture.width / texture.height;
		}

		public void Preview()
		{
			EventDispatcher.SendCommand<ApplicationCommand>( this, ApplicationCommand.PreviewBookmark, Context.Bookmark );
		}
	}
}
