using System;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking.Policy;
using Newtonsoft.Json.Linq;
using TouchScript.Gestures;
using UnityEngine.UI;

namespace Ixvalin.Graphical
{
    public sealed class OpenUrlCommand : ElementCommand
    {
        public OpenUrlCommand(JToken command) : base(command)
        {
            var data = command.SelectToken("data");
            if (data != null)
            {
                // Without a data key, Source stays null and a tap sends null.
                Source = data.Value<string>();
                Source = WWW.ResolveUrl(Source);
            }
        }

        public override CommandType Type
        {
            get { return CommandType.OpenUrl; }
        }

        public string Source { get; private set; }

        public override void Attach(Graphic graphic)
        {
            base.Attach(graphic);

            TapGesture gesture = graphic.gameObject.AddComponent<TapGesture>();
            gesture.Tapped += delegate { EventDispatcher.SendCommand(this, ApplicationCommand.OpenUrl, Source); };
        }
    }
}
