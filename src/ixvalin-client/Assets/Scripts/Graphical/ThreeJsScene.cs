using Ixvalin.Scripting;
using Newtonsoft.Json.Linq;

namespace Ixvalin.Graphical
{
    public sealed class ThreeJsScene : Scene
    {
        public ThreeJsScene(JToken scene, UnityEngine.Transform parent)
            : base(scene, parent)
        {
            var json = scene.SelectToken("json");
            if (json != null) this.Json = json.Value<string>();
        }

        public string Json { get; private set; }

        public override SceneCategory Category { get { return SceneCategory.ThreeJs; } }
    }
}
