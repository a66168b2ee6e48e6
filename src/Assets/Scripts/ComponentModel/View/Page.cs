/*
 * Page is marked obsolete with error set to true, so any use of it fails to compile. It navigates
 * by hiding itself and showing a target view, either one given as an argument or the previous or
 * next view set in the inspector. The generic form also looks up its view model on the same
 * GameObject in Awake.
 */
using Ixvalin.ComponentModel.Observable;
using JetBrains.Annotations;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
    [System.Obsolete("Page is deprecated", true)]
    public abstract class Page : UIView
    {
        [SerializeField, CanBeNull]
        protected UIView previous;
        [SerializeField, CanBeNull]
        protected UIView next;

        /// <summary>
        /// A null target leaves the current page visible; it is never hidden without a replacement.
        /// </summary>
        public virtual void To<TView>(TView view) where TView : UIView
        {
            if(view != null)
            {
                Hide();
                view.Show();
            }
        }

        /// <summary>
        /// previous and next may be left empty, and each call is then a no-op.
        /// </summary>
        public void ToPrevious()
        {
            if(previous != null)
            {
                Hide();
                previous.Show();
            }
        }

        public void ToNext()
        {
            if(next != null)
            {
                Hide();
                next.Show();
            }
        }
    }

    [System.Obsolete("Page is deprecated", true)]
    public abstract class Page<TViewModel> : Page, IContextProvider<TViewModel>
        where TViewModel : ViewModel
    {
        public TViewModel Context { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // Context may be null if the component is absent; unlike UIView<TViewModel>, no
            // property binding is set up here.
            Context = GetComponent<TViewModel>();
        }
    }
}
