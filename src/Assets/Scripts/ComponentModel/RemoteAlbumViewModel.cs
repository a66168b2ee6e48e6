using System;
using System.Collections;
using System.IO;
using System.Linq;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking.Policy;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    public sealed class RemoteAlbumViewModel : ViewModel
    {
        private AlbumState _state;
        private RemoteAlbum _item;
        private float _progress;

        public RemoteAlbumViewModel()
        {
        }

        public AlbumState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                OnPropertyChanged();
            }
        }

        public RemoteAlbum Item
        {
            get { return _item; }
            set
            {
                if (_item == value) return;
                _item = value;
                State = value != null ? value.State : AlbumState.None;
                OnPropertyChanged();
            }
        }

        public float Progress
        {
            get { return _progress; }
            private set
            {
                if (Mathf.Approximately(_progress, value)) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        private void UnPack(byte[] bytes, string path)
        {
            var outlineFile = new FileInfo(path);
            var folder = Path.Combine(outlineFile.DirectoryName, Path.GetFileNameWithoutExtension(outlineFile.Name));
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            var folderDir = Directory.CreateDirectory(folder);
            using (var inputStreamSource = new MemoryStream(bytes))
            {
                using (var gzipStream = new GZipInputStream(inputStreamSource))
                {
                    ExtractTar(gzipStream, folderDir.FullName);
                    gzipStream.Close();
                }
                inputStreamSource.Close();
            }
            foreach (var versionDir in folderDir.GetFiles("pathname", SearchOption.AllDirectories))
            {
                var dataDir = new FileInfo(Path.Combine(versionDir.DirectoryName, "asset"));
                if (dataDir.Exists)
                {
                    dataDir.MoveTo(Path.Combine(folderDir.FullName,
                        Path.GetFileName(File.ReadAllLines(versionDir.FullName).First())));
                }
                versionDir.Directory.Delete(true);
            }
            var unityPackage = folderDir.GetFiles("*.dat").First();
            using (var packageStream = new ZipFile(unityPackage.OpenRead()))
            {
               
                var entry = packageStream.GetEntry("config.info");
                var inputStreamSource = packageStream.GetInputStream(entry);
                using (var outStream = File.Create(Path.Combine(folderDir.FullName, "config.info")))
                {
                    ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(inputStreamSource, outStream,new byte[4096]);
                }
                packageStream.Close();
            }
        }

        private static void ExtractTar(Stream source, string destination)
        {
            var root = Path.GetFullPath(destination);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            using (var tarStream = new TarInputStream(source))
            {
                TarEntry entry;
                while ((entry = tarStream.GetNextEntry()) != null)
                {
                    var name = entry.Name.Replace('/', Path.DirectorySeparatorChar);
                    if (Path.IsPathRooted(name))
                    {
                        name = name.Substring(Path.GetPathRoot(name).Length);
                    }
                    var target = Path.GetFullPath(Path.Combine(root, name));
                    if (!(target + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                    {
                        throw new IOException("Archive entry lies outside of the extraction folder: " + entry.Name);
                    }
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var output = File.Create(target))
                    {
                        tarStream.CopyEntryContents(output);
                    }
                }
            }
        }

        [EventCallback(ApplicationCommand.DownloadCollection)]
        private IEnumerator DownloadCollection(RemoteAlbum item)
        {
            if (item == Item)
            {
                State = AlbumState.Downloading;
                using (var www = new Ixvalin.Networking.Policy.WWW(item.Url,false))
                {
                    while (www.keepWaiting)
                    {
                        yield return null;
                        Progress = www.progress;
                    }

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                    }
                    else
                    {
                        try
                        {

                            UnPack(www.bytes, item.Path);
                            PlayerPrefs.SetInt(item.Url, item.Build);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                State = PlayerPrefs.GetInt(item.Url) == item.Build ? AlbumState.UpToDate : item.State;
            }
        }
    }
}
