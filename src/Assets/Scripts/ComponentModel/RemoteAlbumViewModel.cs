/*
 * Downloads the chosen album archive, exposes its progress and state, and unpacks it into a folder
 * named after the archive. The archive is a gzip-compressed tar. Its entries are resolved into the
 * folder, assets are flattened out of per-asset subfolders into named files, and config.info is
 * copied out of the package's .dat zip. The album's build number is stored under its URL only
 * after unpacking succeeds, and the final state is read back from that stored value.
 */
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
                // Selecting an album copies its state, and clearing the selection resets the state
                // to None.
                State = value != null ? value.State : AlbumState.None;
                OnPropertyChanged();
            }
        }

        public float Progress
        {
            get { return _progress; }
            private set
            {
                // Unity's approximate compare means per-frame values that barely differ raise no
                // notification.
                if (Mathf.Approximately(_progress, value)) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The target folder is the archive path without its extension, so root/abc.tgz unpacks to
        /// root/abc. Any old folder there is deleted first, so files from an earlier build cannot
        /// remain.
        /// </summary>
        private void UnPack(byte[] bytes, string path)
        {
            var packageFile = new FileInfo(path);
            var folder = Path.Combine(packageFile.DirectoryName, Path.GetFileNameWithoutExtension(packageFile.Name));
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
            // Each subfolder holding a pathname file describes one asset. The file name from its
            // first line becomes the new name of the sibling asset file, which moves up into the
            // extraction folder. The subfolder is then deleted whether or not an asset file was
            // there. MoveTo throws if two assets name the same file.
            foreach (var pathname in folderDir.GetFiles("pathname", SearchOption.AllDirectories))
            {
                var assetFile = new FileInfo(Path.Combine(pathname.DirectoryName, "asset"));
                if (assetFile.Exists)
                {
                    assetFile.MoveTo(Path.Combine(folderDir.FullName,
                        Path.GetFileName(File.ReadAllLines(pathname.FullName).First())));
                }
                pathname.Directory.Delete(true);
            }
            // First throws when no .dat file was extracted; DownloadCollection catches and logs
            // that exception.
            var dataFile = folderDir.GetFiles("*.dat").First();
            using (var zipFile = new ZipFile(dataFile.OpenRead()))
            {
               
                var entry = zipFile.GetEntry("config.info");
                var inputStreamSource = zipFile.GetInputStream(entry);
                using (var outStream = File.Create(Path.Combine(folderDir.FullName, "config.info")))
                {
                    // Copies through a 4096-byte buffer into config.info at the top of the
                    // extraction folder.
                    ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(inputStreamSource, outStream,new byte[4096]);
                }
                zipFile.Close();
            }
        }

        /// <summary>
        /// Writes each tar entry under destination and throws on any entry whose resolved path lies
        /// outside it.
        /// </summary>
        private static void ExtractTar(Stream source, string destination)
        {
            var root = Path.GetFullPath(destination);
            // The trailing separator stops a sibling folder such as root2 from passing the prefix
            // test for root.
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
                    // Rooted entry names lose their root and land under the extraction folder
                    // instead.
                    if (Path.IsPathRooted(name))
                    {
                        name = name.Substring(Path.GetPathRoot(name).Length);
                    }
                    var target = Path.GetFullPath(Path.Combine(root, name));
                    // Appending a separator lets an entry that resolves to the folder itself pass.
                    // By contrast, ../other under /data/abc/ resolves to /data/other/ and throws,
                    // stopping extraction with earlier entries already written.
                    if (!(target + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                    {
                        throw new IOException("Archive entry lies outside of the extraction folder: " + entry.Name);
                    }
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    // Parent folders are created for files whose directory entry is absent or
                    // comes later in the archive.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var output = File.Create(target))
                    {
                        tarStream.CopyEntryContents(output);
                    }
                }
            }
        }

        /// <summary>
        /// Requests for any album other than the selected one are ignored.
        /// </summary>
        [EventCallback(ApplicationCommand.DownloadCollection)]
        private IEnumerator DownloadCollection(RemoteAlbum item)
        {
            if (item == Item)
            {
                State = AlbumState.Downloading;
                using (var www = new Ixvalin.Networking.Policy.WWW(item.Url,false))
                {
                    // Polls once per frame, so Progress follows the download.
                    while (www.keepWaiting)
                    {
                        yield return null;
                        Progress = www.progress;
                    }

                    // A download error is only logged, and the state falls back at the end.
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                    }
                    else
                    {
                        try
                        {

                            UnPack(www.bytes, item.Path);
                            // Recorded only after UnPack returns, so a failed extraction leaves
                            // the previous build number in place.
                            PlayerPrefs.SetInt(item.Url, item.Build);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                // UpToDate only when the stored build matches. Otherwise the album returns to the
                // state it had when selected: for example, a failed download with stored build 4
                // against build 5 goes back to Updatable.
                State = PlayerPrefs.GetInt(item.Url) == item.Build ? AlbumState.UpToDate : item.State;
            }
        }
    }
}
