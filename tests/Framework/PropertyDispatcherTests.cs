/*
 * Tests property-change binding. A view whose Context is a ViewModel binds itself and gets its
 * PropertyChangedCallback when the named property changes. A plain listener bound explicitly stops
 * receiving after UnbindProperties. The older polling bindings from GetBindings copy a dotted path
 * into a property on each Update; the class and tests that use them carry Obsolete.
 */
using System;
using System.Collections.Generic;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.DataBinding;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests
{
    public class PropertyDispatcherTests : EngineTest
    {
        public class Model : ViewModel
        {
            string _title;

            public string Title
            {
                get { return _title; }
                set
                {
                    _title = value;
                    // Raised after the field is set, so callbacks reading Title see the new value.
                    OnPropertyChanged();
                }
            }
        }

        public class ModelView : MonoBehaviour, IContextProvider<Model>
        {
            public readonly List<string> Seen = new List<string>();

            public Model Context { get; private set; }

            void Awake()
            {
                // Awake runs inside AddComponent, so Model must be added before ModelView, as the
                // first test does; otherwise GetComponent returns null and Context is null when
                // binding.
                Context = GetComponent<Model>();
                this.BindProperties(BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
            }

            [PropertyChangedCallback("Title")]
            void OnTitleChanged() { Seen.Add(Context.Title); }
        }

        public class Watcher : INotifyProperty
        {
            public readonly List<string> Seen = new List<string>();

            [PropertyChangedCallback("Title")]
            void OnTitleChanged() { Seen.Add("title"); }
        }

        public class Owner : ViewModel
        {
            public Model Inner { get; set; }
        }

        [Obsolete("the polling binding")]
        public class OwnerView : IContextProvider<Owner>
        {
            public Owner Context { get; set; }

            /// <summary>
            /// Follows Context.Inner.Title; Inner starts null, and the binding has to pick the
            /// value up once Inner is set.
            /// </summary>
            [BindingProperty("Inner.Title")]
            public string Title { get; set; }

            [BindingProperty("Inner.Title", BindingMode.OneTime)]
            public string Once { get; set; }
        }

        [Fact]
        public void BoundViewGetsPropertyChangedCallback()
        {
            var go = new GameObject("view");
            var model = go.AddComponent<Model>();
            var view = go.AddComponent<ModelView>();

            model.Title = "hello";

            Assert.Equal(new[] { "hello" }, view.Seen);
        }

        [Fact]
        public void UnboundTargetGetsNoMoreCallbacks()
        {
            var model = Add<Model>();
            var watcher = new Watcher();

            PropertyDispatcher.BindProperties(watcher, model, BindingLevel.DynamicInvoke);
            model.Title = "bound";
            watcher.UnbindProperties();
            model.Title = "unbound";

            Assert.Equal(new[] { "title" }, watcher.Seen);
        }

        [Fact, Obsolete("the polling binding")]
        public void DottedBindingPathWaitsForItsNullStep()
        {
            var view = new OwnerView { Context = Add<Owner>(), Title = "none" };
            var bindings = view.GetBindings();

            // Inner is still null here, so this update must cope with the null step and a later
            // one must still resolve the path.
            bindings.Update();
            view.Context.Inner = Add<Model>();
            view.Context.Inner.Title = "set";
            bindings.Update();

            Assert.Equal("set", view.Title);
        }

        [Fact, Obsolete("the polling binding")]
        public void OneTimeBindingSetsItsTargetOnce()
        {
            var view = new OwnerView { Context = Add<Owner>() };
            view.Context.Inner = Add<Model>();
            view.Context.Inner.Title = "first";
            var bindings = view.GetBindings();

            // The first Update copies "first" into Once; the second leaves it although Title has
            // changed.
            bindings.Update();
            view.Context.Inner.Title = "second";
            bindings.Update();

            Assert.Equal("first", view.Once);
        }
    }
}
