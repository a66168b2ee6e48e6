// Stand-in for the app's backend: the remote albums of Remote mode, their catalogue and their packages, packed
// on request from an album's source files; listed at the top of BackendServer.cs.
using System;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        private void AddRemoteRoutes()
        {
            _routes.Add("GET /remote/map.json", r => RemoteMap());
            _routes.Add("GET /remote/albums/*", r => AlbumPackage(Path.GetFileNameWithoutExtension(r.Url.AbsolutePath)));
            _routes.Add("GET /remote/bundles/*", r => Bundle(r.Url.AbsolutePath));
        }

        private static Reply NotFound()
        {
            return new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("not found") };
        }

        // remote/map.json of the data folder with this server's remote/ folder as its Host.
        private Reply RemoteMap()
        {
            string file = Path.Combine(DataFolder, "remote", "map.json");
            if (!File.Exists(file))
            {
                return NotFound();
            }
            JsonNode map = JsonNode.Parse(File.ReadAllText(file));
            map["Host"] = BaseUrl + "remote/";
            return new Reply { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(map.ToJsonString()) };
        }

        // A bundle of the data folder whose media URLs name the default port (http://127.0.0.1:8765/) get this server's.
        private Reply Bundle(string path)
        {
            Reply file = DataFile(path);
            if (file == null)
            {
                return NotFound();
            }
            file.Body = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(file.Body).Replace("http://127.0.0.1:" + DefaultPort + "/", BaseUrl));
            return file;
        }

        // remote/albums/<name>/ packed as a Unity package: a gzip tar with a <guid>/pathname (the asset path) and a
        // <guid>/asset (its bytes) per file: the dataset's .xml, <name>.dat (a zip of config.info) and the covers.
        private Reply AlbumPackage(string name)
        {
            string folder = Path.Combine(DataFolder, "remote", "albums", name);
            if (!Directory.Exists(folder))
            {
                return NotFound();
            }
            var body = new MemoryStream();
            using (var gzip = new GZipStream(body, CompressionLevel.Optimal, true))
            using (var tar = new TarWriter(gzip, TarEntryFormat.Ustar, true))
            {
                foreach (string file in Directory.GetFiles(folder).Where(f => Path.GetFileName(f) != "config.info").OrderBy(f => f))
                {
                    AddAsset(tar, "Assets/StreamingAssets/QCAR/" + Path.GetFileName(file), File.ReadAllBytes(file));
                }
                var dat = new MemoryStream();
                using (var zip = new ZipArchive(dat, ZipArchiveMode.Create, true))
                {
                    zip.CreateEntryFromFile(Path.Combine(folder, "config.info"), "config.info");
                }
                AddAsset(tar, "Assets/StreamingAssets/QCAR/" + name + ".dat", dat.ToArray());
            }
            return new Reply { ContentType = "application/octet-stream", Body = body.ToArray() };
        }

        private static void AddAsset(TarWriter tar, string path, byte[] bytes)
        {
            string guid = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(path))).ToLowerInvariant();
            AddEntry(tar, guid + "/pathname", Encoding.UTF8.GetBytes(path + "\n"));
            AddEntry(tar, guid + "/asset", bytes);
        }

        private static void AddEntry(TarWriter tar, string name, byte[] bytes)
        {
            tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, name) { DataStream = new MemoryStream(bytes) });
        }
    }
}
