// Stand-in for UnityEngine.UI (not Unity's code): a vertical layout group and an aspect-ratio fitter that keep
// their values (there is no layout pass).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; }
    }
}
