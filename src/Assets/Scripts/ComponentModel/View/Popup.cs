/*
 * Shows a modal prompt whose layout is picked by how many options the view model's Context holds:
 * one option fills the confirm panel and two fill the yes/no panel. Every button hides the popup
 * first and then, if a callback is set, reports the chosen option's index (0 for the first button,
 * 1 for the second). Listeners are cleared before each rebind, so repeated context changes never
 * stack handlers on the same button.
 */
namespace Ixvalin.ComponentModel.View
{
    using System;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(PopupViewModel))]
    public sealed class Popup : UIView<PopupViewModel>
    {
        [SerializeField]
        private GameObject _confirm;

        [SerializeField]
        private Text _confirmTitle;

        [SerializeField]
        private Button _confirmButton;

        [SerializeField]
        private Text _confirmText;

        [SerializeField]
        private GameObject _yesno;

        [SerializeField]
        private Text _yesNoTitle;

        [SerializeField]
        private Button _yesButton;

        [SerializeField]
        private Button _noButton;

        [SerializeField]
        private Text _yesText;

        [SerializeField]
        private Text _noText;

        [PropertyChangedCallback("Context")]
        private void OnContextChanged()
        {
            // Clearing the context, or its options, is how the popup is dismissed without showing
            // anything.
            if (Context.Context == null || Context.Context.Options == null)
            {
                Hide();
                return;
            }

            if (Context.Context.Options.Length == 1)
            {
                _confirm.SetActive(true);
                _yesno.SetActive(false);
                _confirmTitle.text = Context.Context.Title;
                _confirmText.text = Context.Context.Options[0];
                _confirmButton.onClick.RemoveAllListeners();
                _confirmButton.onClick.AddListener(Hide);

                if (Context.Context.Callback != null)
                {
                    // The lambda reads Context.Context when the button is clicked, not when it is
                    // bound; UnityEvent invokes listeners in the order they were added, so Hide
                    // runs before the callback.
                    _confirmButton.onClick.AddListener(() => Context.Context.Callback(0));
                }
            }
            else if (Context.Context.Options.Length == 2)
            {
                _confirm.SetActive(false);
                _yesno.SetActive(true);
                _yesNoTitle.text = Context.Context.Title;
                _yesText.text = Context.Context.Options[0];
                _noText.text = Context.Context.Options[1];
                _yesButton.onClick.RemoveAllListeners();
                _noButton.onClick.RemoveAllListeners();
                _yesButton.onClick.AddListener(Hide);
                _noButton.onClick.AddListener(Hide);

                if (Context.Context.Callback != null)
                {
                    _yesButton.onClick.AddListener(() => Context.Context.Callback(0));
                    // Example: options ["Yes", "No"] put "Yes" on the yes button, which reports 0,
                    // and "No" on the no button, which reports 1.
                    _noButton.onClick.AddListener(() => Context.Context.Callback(1));
                }
            }
            else
            {
                // Reached with zero options or with three or more; Show is skipped, so the panels
                // keep whatever state they already had.
                throw new ArgumentException("Invalid popup context");
            }

            Show();
        }
    }
}
