// Stand-in for UnityEngine.UI (not Unity's code): Selectable, Slider, Scrollbar, ScrollRect - values only, no input.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Slider : Selectable
    {
        private float _value;

        public float maxValue { get; set; } = 1f;

        public float value
        {
            get { return _value; }
            // Clamps to 0..maxValue and raises no event, while Unity's Slider clamps to
            // minValue..maxValue and invokes onValueChanged.
            set { _value = Mathf.Clamp(value, 0f, maxValue); }
        }
    }

    public class Scrollbar : Selectable
    {
        private float _value;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        private float _horizontal;
        private float _vertical;

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return _horizontal; }
            set { _horizontal = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return _vertical; }
            set { _vertical = Mathf.Clamp01(value); }
        }
    }
}
