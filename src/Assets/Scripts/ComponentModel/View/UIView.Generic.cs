/*
 * Ties a UIView to its view model: Awake takes the TViewModel component on the same GameObject as
 * Context and, when one is found, binds this view's property callbacks to it.
 */
using Ixvalin.ComponentModel.Observable;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
    [RequireComponent(typeof (ViewModel))]
    public abstract class UIView<TViewModel> : UIView, IContextProvider<TViewModel>
        where TViewModel : ViewModel
    {
        public TViewModel Context { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Context = GetComponent<TViewModel>();
            // RequireComponent guarantees a ViewModel but not necessarily this type, so Context
            // can be null; binding is then skipped.
            if(Context)
            {
                PropertyDispatcher.BindProperties<TViewModel>(this, BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
            }
        }
    }
}
