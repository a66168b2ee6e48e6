// Stand-in for the app's backend: the cloud routes (the recognised image by its cloud target id, the albums of an
// image with their scenes); their formats are listed at the top of BackendServer.cs. The image records are read
// from cloud/images.json under DataFolder on first use and kept in memory.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        private JsonArray _images;

        private void AddCloudRoutes()
        {
            _routes.Add("POST /cloud/image", r => Form(r, form =>
            {
                JsonNode image = Image(i => (string)i["VuforiaID"] == form["target"]);
                string state = image == null ? "NotFound" : (string)image["State"] ?? "Success";
                if (state != "Success") return new { State = state };
                return new { State = state, Image = new { ID = (int)image["ID"], Name = (string)image["Name"], Picture = Resolve(image["Picture"]) } };
            }));
            _routes.Add("POST /cloud/matches", r => Form(r, form =>
            {
                JsonNode image = Image(i => ((int)i["ID"]).ToString() == form["image"]);
                if (image == null) return new { State = "NotFound" };
                return new
                {
                    State = "Success",
                    Albums = image["Albums"].AsArray().Select(album =>
                    {
                        JsonNode reply = Resolve(album);
                        reply["Image"] = new JsonObject { ["ID"] = (int)image["ID"], ["Name"] = (string)image["Name"] };
                        return reply;
                    }).ToArray()
                };
            }));
        }

        // The first image record that matches, or null.
        private JsonNode Image(Func<JsonNode, bool> match)
        {
            _images = _images ?? JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "cloud", "images.json"))).AsArray();
            return _images.FirstOrDefault(match);
        }

        // A copy of a record in which a string that names a file of the data folder is that file's URL here, and a
        // "Scene" (the path of a scene file) is that scene, resolved the same way.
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
