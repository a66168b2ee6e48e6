using System.Collections.Generic;
using Ixvalin.ComponentModel;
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
                Context = GetComponent<Model>();
                this.BindProperties(BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
            }

            [PropertyChangedCallback("Title")]
            void OnTitleChanged() { Seen.Add(Context.Title); }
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
    }
}
