/*
 * Base for JSON-described UI elements that load themselves step by step. The constructor reads the
 * shared layout, style, animation and command keys, then creates the enumerator returned by the
 * subclass's Load. Because Load is an iterator, none of its body runs until the first MoveNext, so
 * subclass constructors finish setting their own fields first. The element is itself an
 * IEnumerator that forwards to that enumerator and records IsDone when it runs out. Subclasses
 * report Progress and Success from inside Load.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Ixvalin.Graphical
{
    public abstract class Element : System.Collections.IEnumerator
    {
        private readonly System.Collections.IEnumerator _handler;

        #region Construction

        protected Element(JToken element, Canvas canvas)
        {
            // When present, position must contain x, y and z, since a missing one gives a null
            // token and calling ToObject on it throws. Without position, Position stays
            // Vector3.zero.
            JToken position = element.SelectToken("position");
            if (position != null)
            {
                Position = new Vector3(
                    position.SelectToken("x").ToObject<float>(),
                    position.SelectToken("y").ToObject<float>(),
                    position.SelectToken("z").ToObject<float>()
                    );
            }

            JToken size = element.SelectToken("size");
            if (size != null)
            {
                // Without a size, Width and Height stay 0, and the element gets a zero-size rect.
                Width = size.SelectToken("width").ToObject<float>();
                Height = size.SelectToken("height").ToObject<float>();
            }

            JToken rotation = element.SelectToken("rotation");
            if (rotation != null)
            {
                Rotation = new Vector3(
                    rotation.SelectToken("x").ToObject<float>(),
                    rotation.SelectToken("y").ToObject<float>(),
                    rotation.SelectToken("z").ToObject<float>()
                    );
            }

            JToken style = element.SelectToken("style");
            if (style != null)
            {
                Style = style.ToObject<ElementStyle>();
            }

            JToken animation = element.SelectToken("animation");
            if (animation != null)
            {
                Animation = animation.ToObject<ElementAnimation>();
            }

            // Every path either assigns a command or throws, so Command is never null after
            // construction.
            JToken command = element.SelectToken("command");
            if (command == null)
            {
                Command = new EmptyCommand();
            }
            else
            {
                // A command object must carry a type. Any value other than None or OpenUrl throws.
                CommandType type = command.SelectToken("type").ToObject<CommandType>();

                switch (type)
                {
                    case CommandType.None:
                        Command = new EmptyCommand();
                        break;
                    case CommandType.OpenUrl:
                        Command = new OpenUrlCommand(command);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Canvas is assigned before the enumerator is created, but Load reads it only once
            // enumeration begins.
            Canvas = canvas;

            _handler = Run();
        }

        #endregion

        #region Properties

        public abstract ElementType Type { get; }

        public Vector3 Position { get; private set; }

        public Vector3 Rotation { get; private set; }

        public float Width { get; private set; }

        public float Height { get; private set; }

        public ElementStyle Style { get; private set; }

        public ElementAnimation Animation { get; private set; }

        public ElementCommand Command { get; private set; }

        protected Canvas Canvas { get; private set; }

        public bool Success { get; protected set; }

        /// <summary>
        /// Becomes true once the underlying enumerator has no more steps, whether Load finished or
        /// stopped early on an error.
        /// </summary>
        public bool IsDone { get; private set; }

        public float Progress { get; protected set; }

        #endregion

        #region Members

        private System.Collections.IEnumerator Run()
        {
            return Load();
        }

        /// <summary>
        /// Accepts whatever ColorUtility.TryParseHtmlString understands, such as "#FF0000" or
        /// "red". An unparsable string like "banana" gives white.
        /// </summary>
        protected static Color ParseColor(string hex)
        {
            Color color;

            if (!ColorUtility.TryParseHtmlString(hex, out color))
            {
                color = Color.white;
            }

            return color;
        }

        protected abstract System.Collections.IEnumerator Load();

        #endregion

        #region IEnumerator

        /// <summary>
        /// Advances Load by one step. It returns false and sets IsDone once Load completes.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            IsDone = !_handler.MoveNext();
            return !IsDone;
        }

        void System.Collections.IEnumerator.Reset()
        {
            _handler.Reset();
        }

        object System.Collections.IEnumerator.Current
        {
            get { return _handler.Current; }
        }

        #endregion
    }
}
