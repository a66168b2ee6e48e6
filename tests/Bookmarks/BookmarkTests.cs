/*
 * Checks the bookmark list in the main scene. Each test starts the player, waits for Loaded and
 * opens the list. It then either signs in against the local HTTP server or queues the application
 * events the list listens to, and reads the result back from the row titles in on-screen order.
 * Heard is added to the scene to record what the list itself raises. The constructor prepares the
 * server's data folder, and Restart resets the engine on the same folder so a second start can
 * read what the first one cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Server;
using Ixvalin.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Row = Ixvalin.ComponentModel.View.Bookmark;

namespace Ixvalin.Tests.Bookmarks
{
    // The bookmark list in the player's main scene against the server stand-in; the events that the tracked-target
    // HUD and the Cloud mode would raise are raised by the test.
    public class BookmarkTests : StartTest
    {
        /// <summary>
        /// Records the three events the tests check. It is attached with Add&lt;Heard&gt;() after
        /// Open, so it only sees what happens from then on.
        /// </summary>
        public class Heard : ViewModel
        {
            /// <summary>
            /// Holds every CheckBookmarkStateComplete payload in arrival order, so a test can
            /// assert the whole sequence of flag changes at once.
            /// </summary>
            public readonly List<bool> States = new List<bool>();
            public ComponentModel.Bookmark Previewed;
            public bool Got;

            [EventCallback(ApplicationEvent.CheckBookmarkStateComplete)]
            private void OnState(bool state) { States.Add(state); }

            [EventCallback(ApplicationCommand.PreviewBookmark)]
            private void OnPreview(ComponentModel.Bookmark bookmark) { Previewed = bookmark; }

            [EventCallback(ApplicationEvent.GetBookmarksComplete)]
            private void OnGot() { Got = true; }
        }

        // The start of a 3x2 PNG: what Texture2D.LoadImage reads the size from.
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 };

        /// <summary>
        /// Set by Open. Raise dereferences it, so Open must run first.
        /// </summary>
        private Root _root;

        /// <summary>
        /// Server.DataFolder is set and poster.png written before any test starts the player, so
        /// the first sign-in already finds the image on the server.
        /// </summary>
        public BookmarkTests()
        {
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(Path.Combine(Server.DataFolder, "images"));
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "images", "poster.png"), Png);
        }

        private static string Toast => Field<Text>(Object.FindObjectOfType<Toast>(), "_text").text;

        private static BookmarkList List => Object.FindObjectOfType<BookmarkList>();

        /// <summary>
        /// Children of the list's private layout group in hierarchy order, which is the order the
        /// rows show. A child without a Row component gives a null entry.
        /// </summary>
        private static Row[] Rows => Field<LayoutGroup>(List, "_list").transform.Cast<Transform>().Select(t => t.GetComponent<Row>()).ToArray();

        private static string[] Names => Rows.Select(r => Field<Text>(r, "_title").text).ToArray();

        /// <summary>
        /// VuforiaID and Name are both the given name. ID is what RemoveBookmarkComplete matches:
        /// raising it with 2 drops the row built from Mark(2, "Postcard").
        /// </summary>
        private static ComponentModel.Bookmark Mark(int id, string name) =>
            new ComponentModel.Bookmark { ID = id, VuforiaID = name, Name = name, Size = 0.1f, Source = "http://127.0.0.1:1/none.png", DateTime = DateTime.Now };

        // The player's start until Loaded, then the bookmark panel opened (as the side menu's button would).
        private void Open()
        {
            _root = Play();
            // RunUntil pumps frames until the state is Loaded, and the list is only shown after
            // that.
            RunUntil(() => _root.Context.ApplicationState == ApplicationState.Loaded);
            List.Show();
        }

        private void Raise(ApplicationEvent e, object data)
        {
            // Two frames let the queued event be dispatched and the rows rebuilt, since callers
            // assert right after without waiting.
            _root.Context.QueueEvent(e, data);
            EngineHost.RunFrames(2);
        }

        // Types into the screen's input fields, then presses its button.
        private static void Send<T>(Action<T> press, params string[] fieldThenText) where T : Component
        {
            var view = Object.FindObjectOfType<T>();
            // fieldThenText is read in pairs, field name then text. For example, "_account", name,
            // "_password", password fills two fields with i at 0 and 2. An odd count would index
            // past the end.
            for (int i = 0; i < fieldThenText.Length; i += 2)
            {
                Field<InputField>(view, fieldThenText[i]).text = fieldThenText[i + 1];
            }
            press(view);
        }

        private static void SignIn(string name, string password)
        {
            Send<SignIn>(v => v.SendSignIn(), "_account", name, "_password", password);
        }

        private void Restart()
        {
            // The same DataFolder is kept so the files the first run cached survive. ClearStatics
            // drops static state left by the first run before the player starts again.
            EngineHost.Reset(DataFolder);
            ClearStatics();
            Open();
        }

        [Fact]
        public void SignInListsTheServersBookmarksWhichTheNextStartShowsFromTheCacheAndKeepsWhenTheServerIsDown()
        {
            Open();
            SignIn("demo", "demo1234");
            // ThumbTexture is a Unity object, so its implicit bool holds the wait until the
            // thumbnail has been loaded.
            RunUntil(() => Rows.Length == 1 && Rows[0].Context.ThumbTexture);
            Assert.Equal(new[] { "Poster" }, Names);
            Assert.Equal("2026-12-01", Field<Text>(Rows[0], "_datetime").text);
            Assert.Equal(3, Field<RawImage>(Rows[0], "_thumbImage").texture.width);
            // The fitter's ratio is width over height: 3 / 2 = 1.5 for the 3x2 image.
            Assert.Equal(1.5f, Field<RawImage>(Rows[0], "_thumbImage").GetComponent<AspectRatioFitter>().aspectRatio);

            // The server takes a form post of a user id and an image id. EnsureSuccessStatusCode
            // fails the test if the server refuses, so the next start has a second bookmark to
            // sync.
            using (var client = new HttpClient()) // another device of demo bookmarks the cover
                client.PostAsync(Server.BaseUrl + "bookmarks/add", new StringContent("userid=1&imageid=3")).Result.EnsureSuccessStatusCode();
            Restart();
            // Only two frames: the rows must already come from the cache before the sign-in sync
            // has answered.
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "Poster" }, Names); // from the cache, before the sync for the cached user answers
            RunUntil(() => Names.SequenceEqual(new[] { "Poster", "Cover" }));

            Server.Stop();
            // With the server stopped, a fresh GetBookmarks must fail with a toast while the
            // cached rows and their thumbnails stay.
            List.SendCommand(ApplicationCommand.GetBookmarks);
            RunUntil(() => Toast == "Failed to get bookmakrs from server");
            Assert.Equal(new[] { "Poster", "Cover" }, Names);
            Assert.True(Rows[0].Context.ThumbTexture);
        }

        [Fact]
        public void SignInSyncsTheLocalListAndShowsTheMergedListWithoutUnknownImagesWhichAGetKeeps()
        {
            Open();
            // Added while signed out, so both live only in the local list until sign-in merges it
            // with the server's.
            Raise(ApplicationEvent.AddBookmarkComplete, Mark(2, "Postcard"));
            Raise(ApplicationEvent.AddBookmarkComplete, Mark(9, "Gone"));
            Assert.Equal(new[] { "Postcard", "Gone" }, Names);

            SignIn("demo", "demo1234");
            // The merge keeps Postcard, adds the server's Poster and drops Gone, whose id 9 the
            // server does not know. Postcard's Source now points at the server's image.
            RunUntil(() => Names.SequenceEqual(new[] { "Poster", "Postcard" }));
            Assert.EndsWith("/images/postcard.png", Rows[1].Context.Bookmark.Source);

            Raise(ApplicationEvent.AddBookmarkComplete, Mark(3, "Cover")); // only here: a later get adds to the list
            // Added only now, so Got is set by this get's completion and not by the sign-in's.
            var heard = Add<Heard>();
            List.SendCommand(ApplicationCommand.GetBookmarks);
            RunUntil(() => heard.Got);
            // Two frames after the completion event let the list rebuild its rows.
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "Poster", "Postcard", "Cover" }, Names);
        }

        [Fact]
        public void AddAndRemoveChangeTheRowsAndTheFlagWhichARequestedImageSetsWhenBookmarked()
        {
            Open();
            var heard = Add<Heard>();

            Raise(ApplicationEvent.AddBookmarkComplete, Mark(2, "Postcard"));
            Raise(ApplicationEvent.AddBookmarkComplete, Mark(3, "Cover"));
            Assert.Equal(new[] { "Postcard", "Cover" }, Names);
            Raise(ApplicationEvent.RemoveBookmarkComplete, 2);
            Assert.Equal(new[] { "Cover" }, Names);
            Raise(ApplicationEvent.RequestImageComplete, new RecoImage { ID = 3, Name = "Cover" });
            Raise(ApplicationEvent.RequestImageComplete, new RecoImage { ID = 2, Name = "Postcard" });

            // One flag per event, in order. Adding 2 and adding 3 give true, true. Removing 2
            // gives false. Requesting 3, which is bookmarked, gives true. Requesting 2, removed
            // earlier, gives false.
            Assert.Equal(new[] { true, true, false, true, false }, heard.States);
        }

        [Fact]
        public void TappingARowSendsPreviewBookmarkWithItsBookmark()
        {
            Open();
            var heard = Add<Heard>();
            var cover = Mark(3, "Cover");
            Raise(ApplicationEvent.AddBookmarkComplete, Mark(2, "Postcard"));
            Raise(ApplicationEvent.AddBookmarkComplete, cover);

            // Rows follow insertion order, so index 1 is Cover. Assert.Same checks that the very
            // instance passed with the event reaches PreviewBookmark.
            Rows[1].Preview();
            EngineHost.RunFrames(1);

            Assert.Same(cover, heard.Previewed);
        }

        [Fact]
        public void AUserTheRestartedServerNoLongerKnowsGetsTheGetBookmarksFailedToast()
        {
            Open();
            Send<SignUp>(v => v.SendSignUp(), "_userName", "bob", "_email", "bob@example.com", "_password", "secret", "_confirmPassword", "secret");
            RunUntil(() => Toast == "Successfully signed up");
            SignIn("bob", "secret"); // he has no bookmarks: nothing is cached
            // The warning arrives through the log handler EngineTest installs, which collects
            // every message into Log.
            RunUntil(() => Log.Contains("Warning: No bookmarks"));

            Server.Stop();
            // A new server on the same port has no record of the sign-up made against the stopped
            // one, so the next start's bookmark request for that user fails.
            using (var restarted = new BackendServer())
            {
                restarted.Start(Server.Port);
                Restart();
                RunUntil(() => Toast == "Failed to get bookmakrs from server");
            }
        }
    }
}
