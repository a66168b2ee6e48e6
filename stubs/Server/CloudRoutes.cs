// Stand-in for the app's backend: the cloud routes (the recognised image by its cloud target id, the albums of an
// image with their scenes), on the image table of BookmarkRoutes.cs; their formats are listed at the top of
// BackendServer.cs.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        private void AddCloudRoutes()
        {
            _routes.Add("POST /cloud/image", r => Form(r, form =>
            {
                Image image = _images.FirstOrDefault(i => i.VuforiaID == form["target"]);
                string state = image == null ? "NotFound" : image.State ?? "Success";
                if (state != "Success") return new { State = state };
                return new { State = state, Image = new { image.ID, image.Name, Picture = BaseUrl + image.Thumb } };
            }));
            _routes.Add("POST /cloud/matches", r => Form(r, form => ForImage(form, image => new
            {
                State = "Success",
                Albums = image.Albums == null ? new JsonNode[0] : JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, image.Albums))).AsArray().Select(album =>
                {
                    JsonNode reply = Resolve(album);
                    reply["Image"] = new JsonObject { ["ID"] = image.ID, ["Name"] = image.Name };
                    return reply;
                }).ToArray()
            })));
        }

        // A copy of an album record in which a string that names a file of the data folder is that file's URL here,
        // and "Scene" (the path of a scene file) is that scene, resolved the same way.
        private JsonNode Resolve(JsonNode node)
        {
            if (node is JsonObject record)
            {
                var copy = new JsonObject();
                foreach (var field in record)
                {
                    copy[field.Key] = field.Key == "Scene"
                        ? Resolve(JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, (string)field.Value))))
                        : Resolve(field.Value);
                }
                return copy;
            }
            if (node is JsonArray list)
            {
                return new JsonArray(list.Select(Resolve).ToArray());
            }
            return node is JsonValue value && value.TryGetValue(out string path) && File.Exists(Path.Combine(DataFolder, path))
                ? JsonValue.Create(BaseUrl + path)
                : node?.DeepClone();
        }
    }
}
