// Stand-in for UnityEngine.UI (not Unity's code): the raycaster's blocking setting, kept as state.
namespace UnityEngine.UI
{
    public partial class GraphicRaycaster
    {
        public enum BlockingObjects
        {
            None,
            TwoD,
            ThreeD,
            All
        }

        public BlockingObjects blockingObjects { get; set; }
    }
}
