/*
 * Keeps the comment list and cover for the image last announced by RequestImageComplete; that
 * image, kept in _image, is also where later comments are posted. Both requests report failure
 * through Answered, which turns a missing, unparsable or unsuccessful reply into an error carrying
 * its state. A new image clears Items before the fetch, so the previous image's comments are not
 * shown while loading.
 */
using System.Collections;
using System.Linq;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Messages;
using Ixvalin.ComponentModel.Messages.Request;
using UnityEngine;
using States = Ixvalin.ComponentModel.Messages.Response.GetComments.States;

namespace Ixvalin.ComponentModel
{
    // The comments on the recognised image: fetched when the image is known (RequestImageComplete), its picture as
    // the cover; SubmitComment posts one as the signed-in user and adds it to the list.
    public sealed class CommentsViewModel : ApplicationViewModel
    {
        #region Private fields

        private CommentItem[] _items;
        private string _cover;
        private RecoImage _image;

        #endregion


        #region Constructors

        public CommentsViewModel() { }

        #endregion


        #region Public properties

        // Oldest first (the view puts each one first, so the newest shows at the top).
        public CommentItem[] Items
        {
            get { return _items; }

            private set
            {
                if (_items == value)
                    return;

                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public string Cover
        {
            get { return _cover; }

            private set
            {
                if (_cover == value)
                    return;

                _cover = value;
                OnPropertyChanged("Cover");
            }
        }

        #endregion


        #region Event handlers

        [EventCallback(ApplicationEvent.RequestImageComplete)]
        private IEnumerator OnRequestImageComplete(RecoImage image)
        {
            _image = image;
            Cover = image.Picture;
            Items = null;

            using (var request = new GetComments(image.ID))
            {
                EventDispatcher.QueueEvent(this, ApplicationEvent.GetCommentsBegin);
                yield return request;

                if (!Answered(request, ApplicationError.GetCommentsFailed))
                    yield break;

                Items = request.Response.Comments;
                EventDispatcher.QueueEvent(this, ApplicationEvent.GetCommentsComplete, Items);
            }
        }

        [EventCallback(ApplicationCommand.SubmitComment)]
        private IEnumerator OnSubmitComment(string content)
        {
            // Posts on the image from the last RequestImageComplete; a signed-out user posts as
            // user 0.
            using (var request = new PostComment(_image.ID, SignedIn ? CurrentUser.ID : 0, content))
            {
                EventDispatcher.QueueEvent(this, ApplicationEvent.PostCommentBegin);
                yield return request;

                if (!Answered(request, ApplicationError.PostCommentFailed))
                    yield break;

                // Appends to a new array instead of fetching again. With no list yet (e.g. after a
                // failed fetch) the new comment becomes the only item; otherwise 3 items become 4,
                // with the new one last.
                Items = (Items ?? new CommentItem[0]).Concat(new[] { request.Response.Comment }).ToArray();
                EventDispatcher.QueueEvent(this, ApplicationEvent.PostCommentComplete, request.Response.Comment);
            }
        }

        #endregion


        #region Private routines

        // Raises the error with the state (no response, an invalid one, or the server's) unless it is Success.
        private bool Answered<T>(Message<T> request, ApplicationError error) where T : Reply<States>, new()
        {
            // For example, a network error gives NoResponse, and a parsed reply with a non-success
            // state is raised with that state.
            var state = !request.Success ? States.NoResponse : !request.Response.IsValid ? States.InvalidResponse : request.Response.State;
            if (state == States.Success)
                return true;

            // Logs the request's exception when there is one, and the raw reply text otherwise.
            Debug.LogError(request.Error != null ? (object)request.Error : request.RawResponse);
            RaiseError(error, state);
            return false;
        }

        #endregion
    }
}
