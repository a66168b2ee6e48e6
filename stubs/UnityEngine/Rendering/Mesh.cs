// Stand-in for UnityEngine (not Unity's code): MeshFilter and SkinnedMeshRenderer - no geometry, nothing is drawn.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
