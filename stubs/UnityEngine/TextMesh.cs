// Stand-in for UnityEngine (not Unity's code): TextMesh - the string a 3D text would draw.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }
}
