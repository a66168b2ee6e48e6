/*
 * Names the failures that view models pass to RaiseError; the capture, cloud recognition and
 * comments view models raise some of them, often with a response state as extra data.
 */
namespace Ixvalin.ComponentModel
{
    public enum ApplicationError
    {
        CameraNotFound,
        NetworkUnavailable,
        RemoteCheckFailed,
        SignInFailed,
        SignUpFailed,
        ResetPasswordFailed,
        GetBookmarksFailed,
        SyncBookmarksFailed,
        AddBookmarkFailed,
        RemoveBookmarkFailed,
        DownloadScenesFailed,
        UploadVideoFailed,
        RequestImageFailed,
        RequestMatchesFailed,
        CloudRecoInitializeFailed,
        CloudRecoUpdateFailed,
        ShareFailed,
        GetCommentsFailed,
        PostCommentFailed
    }
}
