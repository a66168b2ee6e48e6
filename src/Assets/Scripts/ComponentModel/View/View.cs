/*
 * Root of the view hierarchy: a configurable behaviour, at most one per GameObject, that can send
 * application commands. Reset renames the GameObject to the concrete type's name. The generic form
 * takes its view model from the same GameObject and binds to it in Awake.
 */
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
    [DisallowMultipleComponent]
    public abstract class View : ConfigurableBehaviour, ICommander<ApplicationCommand>
    {
        protected virtual void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, so the
            // GameObject takes the concrete view's type name.
            name = GetType().Name;
        }
    }

    [RequireComponent(typeof(ViewModel))]
    public abstract class View<TViewModel> : View, IContextProvider<TViewModel>
        where TViewModel : ViewModel
    {
        public TViewModel Context { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Context = GetComponent<TViewModel>();
            // No binding happens when the GameObject lacks a TViewModel, and Context stays null.
            if(Context)
            {
                PropertyDispatcher.BindProperties<TViewModel>(this, BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
            }
        }
    }
}
