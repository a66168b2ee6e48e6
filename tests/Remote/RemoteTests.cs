/*
 * Starts the app in Remote mode against a map.json that Map writes into the server's data folder,
 * then checks the album list, downloads, album previews and tracking of installed targets. Map
 * gives each album a build and assigns t1 to bundles/one.bundle and t2 to bundles/two.bundle,
 * which no test writes. Installed copies album a's files into the folder a download would use and
 * stores the build, so a test can begin with an album already on disk. Views are found by type and
 * their private parts read through Field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using AlbumTile = Ixvalin.ComponentModel.View.RemoteAlbum;

namespace Ixvalin.Tests.Remote
{
    // Remote mode from the player's start against remote albums made here on the server stand-in: album "a" (its
    // package source) of targets One (t1, with a bundle) and Two (t2, whose bundle is missing); a map lists albums
    // by name and build, and an installed album holds a's files.
    public class RemoteTests : StartTest
    {
        /// <summary>
        /// Cover bytes; once the app loads them the tests expect a width of 4 and a 4/3 aspect.
        /// </summary>
        private static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 3 };

        public RemoteTests()
        {
            // The server serves from this folder, which the writes below fill before any test
            // starts the app.
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Write("remote/cover.png", Png);
            Write("remote/albums/a/a.xml", "<QCARConfig><Tracking><ImageTarget name=\"One\"/><ImageTarget name=\"Two\"/></Tracking></QCARConfig>");
            Write("remote/albums/a/config.info", "<QCARInfo><TargetSet><ImageTarget name=\"One\" targetId=\"t1\"/><ImageTarget name=\"Two\" targetId=\"t2\"/></TargetSet></QCARInfo>");
            Write("remote/albums/a/One_scaled.png", Png);
            Write("remote/albums/a/Two_scaled.png", Png);
            // One scene, Assets/one.unity, holding a Player and a Gizmo tagged EditorOnly; the
            // tracking test expects the Player under the target and no Gizmo.
            Write("remote/bundles/one.bundle", "{\"scenes\":{\"Assets/one.unity\":[{\"name\":\"Player\",\"tag\":\"Player\"},{\"name\":\"Gizmo\",\"tag\":\"EditorOnly\"}]}}");
        }

        private void Write(string path, object content)
        {
            string file = Path.Combine(Server.DataFolder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Byte arrays are written as they are, anything else is cast to string and written as
            // UTF-8; a value of another type throws InvalidCastException.
            File.WriteAllBytes(file, content as byte[] ?? Encoding.UTF8.GetBytes((string)content));
        }

        // The catalogue: album name and build of each entry.
        private void Map(params (string Name, int Build)[] albums)
        {
            // Each entry points at albums/<name>.unitypackage and the shared cover, is titled
            // "Album <name>" and names t1 First and t2 Second; e.g. Map(("a", 2)) lists album a at
            // build 2.
            Write("remote/map.json", "{\"Database\":[" + string.Join(",", albums.Select(a => "{\"File\":\"albums/" + a.Name
                + ".unitypackage\",\"Cover\":\"cover.png\",\"Title\":\"Album " + a.Name + "\",\"Build\":" + a.Build
                + ",\"Collection\":{\"t1\":\"First\",\"t2\":\"Second\"}}")) + "],\"Assets\":[{\"File\":\"bundles/one.bundle\",\"Targets\":[\"t1\"]},{\"File\":\"bundles/two.bundle\",\"Targets\":[\"t2\"]}]}");
        }

        /// <summary>
        /// The package URL is also the PlayerPrefs key under which the stored build is kept.
        /// </summary>
        private string Url(string album) => Server.BaseUrl + "remote/albums/" + album + ".unitypackage";

        // The album as a finished download leaves it: its folder under vuforia.remote.root and its build stored.
        private string Installed(string album, int build)
        {
            // The folder name is the Base64 of the URL's UTF-8 bytes with '/' turned into '_', so
            // the name stays one path segment.
            string folder = Path.Combine(Application.persistentDataPath, "remote", Convert.ToBase64String(Encoding.UTF8.GetBytes(Url(album))).Replace('/', '_'));
            Directory.CreateDirectory(folder);
            // Every installed album gets album a's files whatever its name, so each holds targets
            // One and Two.
            foreach (string file in Directory.GetFiles(Path.Combine(Server.DataFolder, "remote/albums/a")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            PlayerPrefs.SetInt(Url(album), build);
            return folder;
        }

        private Root Started(string host = null)
        {
            Root root = Play(("vuforia.mode", "Remote"), ("vuforia.remote.host", host ?? Server.BaseUrl + "remote/map.json"));
            // With a custom host the app may never reach Loaded, as in the host-down test, so only
            // the default host is waited for.
            RunUntil(() => host != null || root.Context.ApplicationState == ApplicationState.Loaded);
            return root;
        }

        private static T View<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

        private static Transform[] Children(Component view)
        {
            // The view's _list layout group holds one child per entry, returned in sibling order.
            Transform list = Field<LayoutGroup>(view, "_list").transform;
            return Enumerable.Range(0, list.childCount).Select(list.GetChild).ToArray();
        }

        // The album list's tiles once they have their covers.
        private static AlbumTile[] Tiles()
        {
            // Queried afresh on every check, since tiles appear only after the catalogue is read.
            Func<AlbumTile[]> tiles = () => Children(View<RemoteAlbumList>()).Select(t => t.GetComponent<AlbumTile>()).ToArray();
            RunUntil(() => tiles().Length > 0 && tiles().All(t => Field<RawImage>(t, "_image").texture != null));
            return tiles();
        }

        private static string Indicator(AlbumTile tile)
        {
            Sprite sprite = Field<Image>(tile, "_indicator").sprite;
            // Names the sprite field the indicator shows; Single throws if none, or more than one,
            // of the three holds that sprite.
            return new[] { "_downloadable", "_updatable", "_uptodate" }.Single(f => Field<Sprite>(tile, f) == sprite);
        }

        [Fact]
        public void CatalogueListsEachAlbumWithItsCoverAndItsStateFromTheStoredBuild()
        {
            // a is not installed, b is stored at the map's build 2, c at 2 below the map's 3:
            // expected downloadable, up to date and updatable, with the mask shown on all but b.
            Map(("a", 2), ("b", 2), ("c", 3));
            Installed("b", 2);
            Installed("c", 2);
            Started();

            AlbumTile[] tiles = Tiles();
            Assert.Equal(new[] { "Album a", "Album b", "Album c" }, tiles.Select(t => Field<Text>(t, "_title").text));
            Assert.All(tiles, t => Assert.Equal(4, Field<RawImage>(t, "_image").texture.width));
            Assert.All(tiles, t => Assert.Equal(4f / 3, Field<RawImage>(t, "_image").GetComponent<AspectRatioFitter>().aspectRatio, 3));
            Assert.Equal(new[] { "_downloadable", "_uptodate", "_updatable" }, tiles.Select(Indicator));
            Assert.Equal(new[] { true, false, true }, tiles.Select(t => Field<GameObject>(t, "_mask").activeSelf));
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("vuforia_remote").isLoaded);
        }

        [Fact]
        public void CatalogueWithTheRemoteHostDownShowsTheRemoteCheckFailedToast()
        {
            // Starting and stopping a listener on port 0 leaves a loopback port with nothing
            // listening, so the map request is refused.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            closed.Stop();
            Started("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/remote/map.json");
            RunUntil(() => Field<Text>(View<Toast>(), "_text").text == "RemoteCheckFailed");
            Assert.Empty(Children(View<RemoteAlbumList>()));
        }

        [Fact]
        public void DownloadUnpacksWithProgressStoresTheBuildAndShowsUpToDateAMissingPackageStaysDownloadable()
        {
            Map(("a", 2), ("x", 1));
            Started();
            AlbumTile[] tiles = Tiles();
            // Each property change records the state plus the progress text while the progress
            // view is active, trimmed, so a change without progress reads as the state alone.
            var seen = new List<string>();
            ((INotifyPropertyChanged)tiles[0].Context).PropertyChanged += (s, e) =>
                seen.Add((tiles[0].Context.State + " " + (Field<GameObject>(tiles[0], "_progress").activeSelf ? Field<Text>(tiles[0], "_progressText").text : "")).Trim());

            tiles[0].OnClick();
            RunUntil(() => tiles[0].Context.State == AlbumState.UpToDate);
            // The first change is Downloading without progress text; "Downloading 100" must come
            // later.
            Assert.Equal("Downloading", seen[0]);
            Assert.Contains("Downloading 100", seen);
            Assert.Equal("_uptodate", Indicator(tiles[0]));
            Assert.False(Field<GameObject>(tiles[0], "_mask").activeSelf);
            Assert.Equal(2, PlayerPrefs.GetInt(Url("a")));
            string folder = Path.ChangeExtension(tiles[0].Context.Item.Path, null);
            // Ordinal order puts uppercase first, so One_scaled.png and Two_scaled.png precede
            // a.dat; a.dat is not among the files written here, so the download must produce it.
            Assert.Equal(new[] { "One_scaled.png", "Two_scaled.png", "a.dat", "a.xml", "config.info" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));

            // Nothing is written for x on the server, so its download ends short of UpToDate; it
            // stays downloadable and no build is stored.
            tiles[1].OnClick();
            RunUntil(() => tiles[1].Context.State != AlbumState.Downloading);
            Assert.Equal("_downloadable", Indicator(tiles[1]));
            Assert.False(PlayerPrefs.HasKey(Url("x")));
        }

        [Fact]
        public void OpenShowsTheImagesWithTheirCoversAnImagePreviewsItsContentAndCloseReturnsToThem()
        {
            Map(("a", 2));
            Installed("a", 2);
            Started();
            // Clicking an installed tile opens the album's view; the wait also needs a cover
            // texture on each image.
            Tiles()[0].OnClick();
            var album = View<RemoteAlbumItem>();
            RunUntil(() => album.IsVisible && Children(album).All(i => Field<RawImage>(i.GetComponent<RemoteImage>(), "_image").texture != null));
            RemoteImage[] images = Children(album).Select(i => i.GetComponent<RemoteImage>()).ToArray();
            Assert.Equal("Album a", Field<Text>(album, "_title").text);
            Assert.Equal(new[] { "First", "Second" }, images.Select(i => Field<Text>(i, "_title").text));
            Assert.All(images, i => Assert.Equal(4, Field<RawImage>(i, "_image").texture.width));
            Assert.False(View<RemoteAlbumList>().IsVisible);

            // Previewing image One loads its bundle scene under target One while Vuforia stays
            // Lost, since nothing is in view yet.
            images[0].OnClick();
            RunUntil(() => GameObject.Find("One/Player") != null && View<RemoteReco>().Context.TargetState == TargetState.Loaded);
            Assert.False(album.IsVisible);
            Assert.Equal(VuforiaState.Lost, album.Context.VuforiaState);
            VuforiaHost.InView("One"); // the previewed scene lands on its target (a 0.3 s tween)
            EngineHost.RunFrames(30);
            Assert.Equal(GameObject.Find("One").transform.position, GameObject.Find("One/Player").transform.position);

            View<TargetTracked>().CloseTarget(); // the HUD's Close button
            RunUntil(() => album.IsVisible);
            Assert.Null(GameObject.Find("One/Player"));
            // Closing destroys the scene's Player, marks the target Destroyed and shows the album
            // view again.
            Assert.Equal(TargetState.Destroyed, View<RemoteReco>().Context.TargetState);
        }

        [Fact]
        public void TrackingSignsInLoadsTheDatasetsATargetInViewShowsItsBundleSceneOutOfViewAndCloseUnloadIt()
        {
            Map(("a", 2));
            Installed("a", 2);
            Root root = Started();
            // The signed-in user comes from the server, which the test expects to name demo.
            RunUntil(() => root.Context.CurrentUser != null);
            Assert.Equal("demo", root.Context.CurrentUser.Name);
            View<Home>().SendCommand(ApplicationCommand.StartTracking);
            RunUntil(() => View<RemoteReco>().Context.Initialized);
            // One trackable per targetId in config.info: t1 and t2.
            Assert.Equal(new[] { "t1", "t2" }, UnityEngine.Object.FindObjectsOfType<RemoteTrackableViewModel>().Select(t => t.tid).OrderBy(t => t));

            bool pieWhileLoading = false; // its percentage depends on the download's speed (SceneTests shows it)
            VuforiaHost.InView("One");
            // Up to 5000 frames for the bundle to download and load, noting each frame whether a
            // ProgressPie sat under target One while Loading.
            Assert.True(EngineHost.RunUntil(() =>
            {
                TargetState state = View<RemoteReco>().Context.TargetState;
                pieWhileLoading |= state == TargetState.Loading && GameObject.Find("One").GetComponentInChildren<ProgressPie>();
                return state == TargetState.Loaded;
            }, 5000));
            GameObject player = GameObject.Find("One/Player");
            Assert.NotNull(player.GetComponent<UnitySceneViewModel>());
            Assert.True(pieWhileLoading);
            EngineHost.RunFrames(40);
            // The EditorOnly Gizmo must not appear, and after 40 frames the pie is gone as well.
            Assert.Null(GameObject.Find("Gizmo"));
            Assert.Null(GameObject.Find("One").GetComponentInChildren<ProgressPie>());

            VuforiaHost.OutOfView("One");
            EngineHost.RunFrames(2);
            Assert.Equal(VuforiaState.Lost, root.Context.VuforiaState);
            // Lost keeps the Player; Unity's bool operator turns false only once the object is
            // destroyed, which the close below checks.
            Assert.True(player);
            View<TargetTracked>().CloseTarget();
            EngineHost.RunFrames(2);
            Assert.False(player);
            // Closing unloads scene "one" and puts Vuforia back to Tracking.
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("one").isLoaded);
            Assert.Equal(VuforiaState.Tracking, root.Context.VuforiaState);
        }

        [Fact]
        public void ATargetWhoseBundleIsMissingFailsWithTheToastAndItsLoadingPieGoes()
        {
            Map(("a", 2));
            Installed("a", 2);
            Root root = Started();
            View<Home>().SendCommand(ApplicationCommand.StartTracking);
            RunUntil(() => View<RemoteReco>().Context.Initialized);
            VuforiaHost.InView("Two");
            // Target Two needs bundles/two.bundle, which is never written, so the load ends in
            // this toast and the Error state.
            RunUntil(() => Field<Text>(View<Toast>(), "_text").text == "Failed to download resources");
            Assert.Equal(TargetState.Error, View<RemoteReco>().Context.TargetState);
            EngineHost.RunFrames(40);
            Assert.Null(GameObject.Find("Two").GetComponentInChildren<ProgressPie>());
        }

        [Fact]
        public void ATargetClosedWhileItsLoadingPieIsLoadingLeavesNoPie()
        {
            Map(("a", 2));
            Installed("a", 2);
            Started();
            View<Home>().SendCommand(ApplicationCommand.StartTracking);
            RunUntil(() => View<RemoteReco>().Context.Initialized);
            VuforiaHost.InView("One");
            RunUntil(() => View<RemoteReco>().Context.TargetState == TargetState.Loading);
            // Closing as soon as the target is Loading must leave neither a pie nor the Player
            // after 40 frames.
            View<TargetTracked>().CloseTarget(); // before the pie's prefab is in
            EngineHost.RunFrames(40);
            Assert.Null(UnityEngine.Object.FindObjectOfType<ProgressPie>());
            Assert.Null(GameObject.Find("One/Player"));
        }

        [Fact]
        public void APreviewClosedWhileItsScenesLoadUnloadsItsBundle()
        {
            Map(("a", 2));
            Installed("a", 2);
            Started();
            Tiles()[0].OnClick();
            RunUntil(() => Children(View<RemoteAlbumItem>()).Length == 2);
            Children(View<RemoteAlbumItem>())[0].GetComponent<RemoteImage>().OnClick();
            // A trackable with sceneNames set has its bundle loaded and its scenes on their way.
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<RemoteTrackableViewModel>().Any(t => t.sceneNames != null));
            View<TargetTracked>().CloseTarget(); // while its scenes load
            RunUntil(() => View<RemoteAlbumItem>().IsVisible);
            // Loading "one" by name after the close checks that the bundle holding it is no longer
            // loaded.
            UnityEngine.SceneManagement.SceneManager.LoadScene("one", UnityEngine.SceneManagement.LoadSceneMode.Additive); // while its bundle is loaded
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("one").isLoaded);
        }

        [Fact]
        public void AnAlbumWithoutItsConfigLeavesTheOthersTracking()
        {
            Map(("a", 2), ("b", 2));
            Installed("a", 2);
            // Album b's copy lacks config.info; t1 and t2 still appear once each, from a alone.
            File.Delete(Path.Combine(Installed("b", 2), "config.info"));
            Started();
            View<Home>().SendCommand(ApplicationCommand.StartTracking);
            RunUntil(() => View<RemoteReco>().Context.Initialized);
            Assert.Equal(new[] { "t1", "t2" }, UnityEngine.Object.FindObjectsOfType<RemoteTrackableViewModel>().Select(t => t.tid).OrderBy(t => t));
        }

        [Fact]
        public void AnAlbumWhoseFolderNameWouldHoldASlashDownloadsAndTracks()
        {
            // A '?' (a query) at the third byte of a group of three makes a '/' in its Base64.
            string folder = new[] { "a", "aa", "aaa" }.First(n => Convert.ToBase64String(Encoding.UTF8.GetBytes(Url(n + ".unitypackage?v"))).Contains('/'));
            // The names "a", "aa" and "aaa" move the URL's length through all three remainders mod
            // 3, so one is expected to give a Base64 with a '/'; First throws if none does. Album
            // a's files are copied under that name on the server.
            foreach (string file in Directory.GetFiles(Path.Combine(Server.DataFolder, "remote/albums/a")))
            {
                Write("remote/albums/" + folder + "/" + Path.GetFileName(file), File.ReadAllBytes(file));
            }
            // The album name keeps the ?v query, so Map's File and the package URL both end in
            // .unitypackage?v.
            string album = folder + ".unitypackage?v";
            Map((album, 2));
            Started();
            AlbumTile tile = Tiles()[0];
            tile.OnClick();
            // The download must finish and both targets must track even though the raw Base64 name
            // would hold a '/'.
            RunUntil(() => tile.Context.State == AlbumState.UpToDate);
            View<Home>().SendCommand(ApplicationCommand.StartTracking);
            RunUntil(() => View<RemoteReco>().Context.Initialized);
            Assert.Equal(new[] { "t1", "t2" }, UnityEngine.Object.FindObjectsOfType<RemoteTrackableViewModel>().Select(t => t.tid).OrderBy(t => t));
        }
    }
}
