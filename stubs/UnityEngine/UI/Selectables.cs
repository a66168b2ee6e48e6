// Stand-in for UnityEngine.UI (not Unity's code): Button, Toggle, InputField, layout components - values and events;
// a host or test presses them through the events (there is no input module or layout pass).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // Setting a new value raises onValueChanged.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>
        /// MinSize (1) is left out of this stub, though Unity's FitMode has it.
        /// </summary>
        public enum FitMode
        {
            Unconstrained = 0,
            PreferredSize = 2
        }

        public FitMode verticalFit { get; set; }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
    }
}
