/*
 * Displays one comment's text and its date, formatted as year/month/day hours:minutes, whenever
 * the view model's Item changes.
 */
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(CommentViewModel))]
	public sealed class Comment : View<CommentViewModel>
	{
		[SerializeField]
		Text _text;

		[SerializeField]
		Text _date;

		[PropertyChangedCallback("Item")]
		void OnCommentChanged ()
		{
			_text.text = Context.Item.Content;
			_date.text = Context.Item.Date.ToString ("yyyy/MM/dd HH:mm");
		}
	}
}
