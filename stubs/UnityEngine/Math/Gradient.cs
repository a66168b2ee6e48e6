// Stand-in for UnityEngine (not Unity's code): Gradient - only held as a serialized value by the project.
namespace UnityEngine
{
    public class Gradient
    {
    }
}
