// Stand-in for UnityEngine.UI (not Unity's code): Graphic, Image, RawImage, RectMask2D, GraphicRaycaster - state only.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    [DisallowMultipleComponent]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple = 0,
            Filled = 3
        }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The size of the texture, when there is one.
        public void SetNativeSize()
        {
            if (texture != null)
            {
                // Unity scales this size by uvRect and sets anchorMax to anchorMin first; this
                // stub ignores uvRect and leaves the anchors as they are.
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class RectMask2D : MonoBehaviour
    {
    }

    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : MonoBehaviour
    {
    }
}
