/*
 * Base for actions an element can carry. The constructor ignores its JSON, and the default Attach
 * does nothing.
 */
using System;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

namespace Ixvalin.Graphical
{
    public abstract class ElementCommand : ICommander<ApplicationCommand>
    {
        protected ElementCommand(JToken command)
        {
        }

        public abstract CommandType Type { get; }

        public virtual void Attach(Graphic graphic)
        {
        }
    }
}
