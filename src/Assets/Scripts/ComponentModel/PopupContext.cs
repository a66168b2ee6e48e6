using System;

namespace Ixvalin.ComponentModel
{
    // Carried by ApplicationCommand.ShowPopup: a title, one or two button texts, and what a button press calls.
    public sealed class PopupContext
    {
        /// <summary>
        /// Options keeps the params array itself, so later changes to a caller's array show
        /// through.
        /// </summary>
        public PopupContext(string title, params string[] options)
        {
            Title = title;
            Options = options;
        }

        public string Title { get; private set; }

        public string[] Options { get; private set; }

        public Action<int> Callback { get; set; }
    }
}
