/*
 * Checks the comment sheet of a recognised image. Started writes the cover image into the server's
 * folder, starts the player and waits for Home with Vuforia idle and the camera running. It then
 * starts scanning and watches the Mask view model, so _masked records whether the mask showed at
 * any point. Recognise queues RequestImageComplete and waits until the mask has shown and hidden
 * again and the cover texture is in. Press invokes a Canvas button by path, and Answer runs a
 * request message to completion outside the UI to check the server's replies directly.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Messages;
using Ixvalin.ComponentModel.Messages.Request;
using SignIn = Ixvalin.ComponentModel.View.SignIn;
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using CommentsView = Ixvalin.ComponentModel.View.Comments;
using States = Ixvalin.ComponentModel.Messages.Response.GetComments.States;

namespace Ixvalin.Tests.Comments
{
    // The comment sheet of a recognised image in the player's main scene, the image arriving as Cloud mode reports it
    // (RequestImageComplete); buttons are pressed as the scene wires them.
    public class CommentsTests : StartTest
    {
        // A PNG's signature and header: 2 x 3 pixels.
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 2, 0, 0, 0, 3, 8, 6, 0, 0, 0 };

        private Root _root;
        /// <summary>
        /// A latch that tests clear before an action. It turns true if any property change of the
        /// mask saw it visible, so a mask that has already hidden again is still noticed.
        /// </summary>
        private bool _masked;

        private static T View<T>() where T : Component => Object.FindObjectOfType<T>();

        private static CommentsView Sheet => View<CommentsView>();

        private static string Count => Field<Text>(Sheet, "_count").text;

        private static InputField Input => Field<InputField>(Sheet, "_input");

        /// <summary>
        /// Null when the toast is hidden, so Assert.Null(Toast) means no toast is showing.
        /// </summary>
        private static string Toast => View<Toast>().IsVisible ? Field<Text>(View<Toast>(), "_text").text : null;

        // The rows top down: text and date.
        private static string[] Rows => Sheet.transform.Find("List").Cast<Transform>().Where(row => row)
            .Select(row => Field<Text>(row.GetComponent<Comment>(), "_text").text + " " + Field<Text>(row.GetComponent<Comment>(), "_date").text).ToArray();

        private static void Press(string path)
        {
            // The button must be active, so a test cannot press one the scene does not show at
            // that moment.
            var button = GameObject.Find("Canvas").transform.Find(path).GetComponent<Button>();
            Assert.True(button.gameObject.activeInHierarchy);
            button.onClick.Invoke();
            // Thirty frames let what the click starts run before the caller asserts.
            EngineHost.RunFrames(30);
        }

        // The player's start (Cloud mode) until Home, a tap starts scanning, then the image is recognised and its comments fetched.
        private void Started(int image)
        {
            // The image is written and Server.DataFolder set before Play starts the player.
            Directory.CreateDirectory(Path.Combine(DataFolder, "server", "images"));
            File.WriteAllBytes(Path.Combine(DataFolder, "server", "images", "poster.png"), Png);
            Server.DataFolder = Path.Combine(DataFolder, "server");
            _root = Play();
            RunUntil(() => _root.Context.VuforiaState == VuforiaState.Idle && CameraDevice.Instance.IsActive() && View<Home>().IsVisible);
            EngineHost.RunFrames(30); // Home's scan effect, which ends resuming the camera
            View<Home>().StartTrack();
            // The handler is subscribed before the first Recognise, so the mask shown while the
            // image's data loads is caught.
            var mask = View<Mask>().Context;
            ((INotifyPropertyChanged)mask).PropertyChanged += (s, e) => _masked |= mask.IsVisible;
            Recognise(image);
        }

        private void Recognise(int image)
        {
            _masked = false;
            // ID picks the image's comments on the server: in these tests image 1 has two and
            // image 2 none. Picture points at the cover written in Started.
            _root.Context.QueueEvent(ApplicationEvent.RequestImageComplete, new RecoImage { ID = image, Picture = Server.BaseUrl + "images/poster.png" });
            // The wait needs all three: the mask seen, the mask hidden again, and the cover
            // texture loaded.
            RunUntil(() => _masked && !View<Mask>().IsVisible && Field<RawImage>(Sheet, "_image").texture);
            EngineHost.RunFrames(2);
        }

        private static T Answer<T>(Message<T> request) where T : Reply, new()
        {
            // The request is stepped as an IEnumerator, sleeping 1 ms between steps, until
            // MoveNext returns false. Its Response is read before the using block disposes it.
            using (request)
            {
                while (((IEnumerator)request).MoveNext()) Thread.Sleep(1);
                return request.Response;
            }
        }

        [Fact]
        public void OpenShowsTheCommentsCountDatesAndCoverAndPausesTheCameraCloseResumesIt()
        {
            Started(1);
            Assert.Equal("2", Count);
            // Rows are newest first, each showing its text and then its date.
            Assert.Equal(new[] { "Where can I get one? 2026/12/02 18:05", "Great poster! 2026/12/01 09:30" }, Rows);
            var cover = Field<RawImage>(Sheet, "_image");
            Assert.Equal((2, 3), (cover.texture.width, cover.texture.height));
            // The aspect ratio is width over height: 2 / 3 for the 2 x 3 cover.
            Assert.Equal(2f / 3f, cover.GetComponent<AspectRatioFitter>().aspectRatio);
            Assert.False(Sheet.IsVisible);

            Press("TargetTracked/_thumbMenu/Comments");
            Assert.True(Sheet.IsVisible);
            // Opening the sheet pauses the camera, and closing it resumes the camera.
            Assert.False(CameraDevice.Instance.IsActive());
            Press("Comments/Close");
            Assert.False(Sheet.IsVisible);
            Assert.True(CameraDevice.Instance.IsActive());
        }

        [Fact]
        public void SubmitPostsTheTextFirstCountedEmptySendsNothingServerDownToastsAndKeepsTheList()
        {
            Started(1);
            Field<InputField>(View<SignIn>(), "_account").text = "demo";
            Field<InputField>(View<SignIn>(), "_password").text = "demo1234";
            View<SignIn>().SendSignIn();
            // Posting needs a current user, so the test waits for the sign-in to finish.
            RunUntil(() => _root.Context.CurrentUser != null);
            Press("TargetTracked/_thumbMenu/Comments");

            _masked = false;
            Input.text = "Me too";
            Press("Comments/Submit");
            RunUntil(() => Count == "3" && Rows.Length == 3);
            // The mask showed during the post, the new comment went to the top, and the input was
            // cleared.
            Assert.True(_masked);
            Assert.StartsWith("Me too ", Rows[0]);
            Assert.Equal("", Input.text);

            _masked = false;
            // With the input empty, submitting sends nothing: no mask shows and no toast appears.
            Press("Comments/Submit");
            Assert.False(_masked);
            Assert.Null(Toast);

            Server.Stop();
            Input.text = "Lost";
            Press("Comments/Submit");
            // With the server stopped the post fails. The count and rows stay, and the text stays
            // in the input.
            RunUntil(() => Toast == "PostCommentFailed");
            Assert.Equal("3", Count);
            Assert.Equal(3, Rows.Length);
            Assert.Equal("Lost", Input.text);
        }

        [Fact]
        public void AnotherImageStartsWithItsOwnCommentsSignedOutPostIsRefusedServerChecksImageAndText()
        {
            Started(1);
            // Image 2 replaces image 1's comments with its own empty list.
            Recognise(2);
            Assert.Equal("0", Count);
            Assert.Empty(Rows);

            Input.text = "Hello";
            // While signed out, the post is refused with the failed toast.
            Press("Comments/Submit");
            RunUntil(() => Toast == "PostCommentFailed");
            Assert.Empty(Rows);

            // Direct calls to the server: user id 0 is unknown, image 9 is unknown to both get and
            // post even with user 1, and empty text is refused. User 1 posting on image 2
            // succeeds, and the get then returns just that comment.
            Assert.Equal(States.UnknownUser, Answer(new PostComment(2, 0, "Hello")).State);
            Assert.Equal(States.UnknownImage, Answer(new GetComments(9)).State);
            Assert.Equal(States.UnknownImage, Answer(new PostComment(9, 1, "Hello")).State);
            Assert.Equal(States.EmptyContent, Answer(new PostComment(2, 1, "")).State);
            Assert.Equal(States.Success, Answer(new PostComment(2, 1, "Hello")).State);
            Assert.Equal(new[] { "Hello" }, Answer(new GetComments(2)).Comments.Select(c => c.Content));
        }
    }
}
