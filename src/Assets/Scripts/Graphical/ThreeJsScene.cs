/*
 * Represents a three.js scene as an empty root object named "ThreeJs", placed under the parent
 * given at construction and carrying ThreeJsSceneViewModel. The "json" string is kept on the Json
 * property.
 */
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

            _parent = parent;
        }

        private readonly UnityEngine.Transform _parent;

        private UnityEngine.GameObject _root;

        public string Json { get; private set; }

        public override SceneCategory Category { get { return SceneCategory.ThreeJs; } }

        /// <summary>
        /// Progress only jumps from 0 to 1, once Load has finished and set Success.
        /// </summary>
        public override float Progress { get { return this.Success ? 1f : 0f; } }

        public override void Unload()
        {
            // Destroying the root also removes the view model attached to it.
            UnityEngine.Object.Destroy(_root);
        }

        // nothing renders three.js here: the scene is a root under the parent with its view model
        protected override System.Collections.IEnumerator Load()
        {
            _root = new UnityEngine.GameObject(this.Category.ToString());
            _root.transform.SetParent(_parent, false);
            _root.AddComponent<Ixvalin.ComponentModel.ThreeJsSceneViewModel>();

            this.Success = true;
            yield break;
        }
    }
}
