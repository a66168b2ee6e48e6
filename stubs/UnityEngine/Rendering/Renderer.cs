// Stand-in for UnityEngine (not Unity's code): Renderer, MeshRenderer, SpriteRenderer - materials and state, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials;

        public bool enabled { get; set; } = true;

        // The renderer's own material instances; a renderer without art holds one blank "Standard" material.
        public Material[] materials
        {
            get
            {
                if (_materials == null)
                {
                    _materials = new[] { new Material(Shader.Find("Standard")) };
                }
                return (Material[])_materials.Clone();
            }
            set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set
            {
                Material[] all = materials;
                if (all.Length == 0)
                {
                    all = new Material[1];
                }
                all[0] = value;
                _materials = all;
            }
        }

        // The first material itself, shared with whatever else uses it (no instance is made for this renderer).
        public Material sharedMaterial
        {
            get { return material; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }
}
