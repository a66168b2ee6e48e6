// Stand-in for UnityEngine (not Unity's code): Shader, Material (property and keyword tables), Rendering.BlendMode.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        // One shader object per name, as for shaders built into the player.
        public static Shader Find(string name)
        {
            // Any name yields a shader here, created on first request; Unity's Shader.Find returns
            // null for a shader it cannot find.
            if (!Shaders.TryGetValue(name, out Shader shader) || !shader)
            {
                shader = new Shader(name);
                Shaders[name] = shader;
            }
            return shader;
        }

        private static readonly List<string> PropertyNames = new List<string>();

        // A number for each property name; Material's methods taking an id read the name back.
        public static int PropertyToID(string name)
        {
            lock (PropertyNames)
            {
                int id = PropertyNames.IndexOf(name);
                if (id < 0)
                {
                    PropertyNames.Add(name);
                    id = PropertyNames.Count - 1;
                }
                return id;
            }
        }

        internal static string PropertyName(int id)
        {
            lock (PropertyNames)
            {
                return PropertyNames[id];
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        // Materials come from renderers (see Renderer); the project never builds one itself.
        internal Material(Shader shader)
        {
            this.shader = shader;
        }

        internal Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            _properties = new Dictionary<string, object>(source._properties);
            _keywords = new HashSet<string>(source._keywords);
            name = source.name + " (Instance)";
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            // True only once the property or its _ST entry has been set on this material, while
            // Unity asks the shader, so an unset property the shader declares still counts there.
            return _properties.ContainsKey(propertyName) || _properties.ContainsKey(propertyName + "_ST");
        }

        private T Get<T>(string propertyName, T fallback)
        {
            return _properties.TryGetValue(propertyName, out object value) && value is T t ? t : fallback;
        }

        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetColor(string propertyName, Color value) { _properties[propertyName] = value; }

        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }

        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }

        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetVector(string propertyName, Vector4 value) { _properties[propertyName] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.PropertyName(nameID), value); }

        /// <summary>
        /// Private in this stub, while Unity's Material.GetTexture is public.
        /// </summary>
        private Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTexture(string propertyName, Texture value) { _properties[propertyName] = value; }

        // Offset and scale of a texture live in "<name>_ST" as (scale.x, scale.y, offset.x, offset.y).
        private Vector4 GetST(string propertyName) { return Get(propertyName + "_ST", new Vector4(1f, 1f, 0f, 0f)); }

        public Vector2 GetTextureOffset(string propertyName) { Vector4 st = GetST(propertyName); return new Vector2(st.z, st.w); }
        public void SetTextureOffset(string propertyName, Vector2 value) { Vector4 st = GetST(propertyName); _properties[propertyName + "_ST"] = new Vector4(st.x, st.y, value.x, value.y); }

        public Vector2 GetTextureScale(string propertyName) { Vector4 st = GetST(propertyName); return new Vector2(st.x, st.y); }
        public void SetTextureScale(string propertyName, Vector2 value) { Vector4 st = GetST(propertyName); _properties[propertyName + "_ST"] = new Vector4(value.x, value.y, st.z, st.w); }

        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only two of Unity's blend factors, with the same numbers as in Unity's enum.
    /// </summary>
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}
