// Stand-in for the app's backend: files of the data folder (scenes, pictures, sounds, bundles) served by path;
// listed at the top of BackendServer.cs.
using System;
using System.IO;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        // stubs/Server/data, copied beside the server; tests point it at a folder of their own.
        public string DataFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");

        // A GET that no route takes: the file at that path under DataFolder, or null.
        private Reply DataFile(string path)
        {
            string file = Path.GetFullPath(Path.Combine(DataFolder, Uri.UnescapeDataString(path).TrimStart('/')));
            if (!file.StartsWith(Path.GetFullPath(DataFolder)) || !File.Exists(file))
            {
                return null;
            }
            return new Reply { ContentType = ContentType(Path.GetExtension(file)), Body = File.ReadAllBytes(file) };
        }

        private static string ContentType(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".json": return "application/json; charset=utf-8";
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".wav": return "audio/wav";
                case ".mp4": return "video/mp4";
                default: return "application/octet-stream";
            }
        }
    }
}
