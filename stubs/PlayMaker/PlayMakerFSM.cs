// Stand-in for the PlayMaker plug-in (not its code): an FSM component that records the events sent to it and
// holds its variables. Variables come from data: "_variables" entries "name=value", the value a bool
// ("true"/"false"), a float, or a Vector3 "x,y,z".
using System.Collections.Generic;
using System.Globalization;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField]
    private string[] _variables = new string[0];

    private FsmVariables _fsmVariables;

    // Stand-in only: the events sent, in order.
    public readonly List<string> SentEvents = new List<string>();

    public FsmVariables FsmVariables
    {
        get { return _fsmVariables ?? (_fsmVariables = new FsmVariables(_variables)); }
    }

    public void SendEvent(string eventName)
    {
        // Only records the name; the PlayMaker FSM itself would handle the event and take any
        // transition that listens for it.
        SentEvents.Add(eventName);
    }
}

namespace HutongGames.PlayMaker
{
    public class FsmVariables
    {
        private readonly Dictionary<string, object> _named = new Dictionary<string, object>();

        internal FsmVariables(string[] variables)
        {
            foreach (string variable in variables)
            {
                string[] pair = variable.Split('=');
                string[] parts = pair[1].Split(',');
                if (bool.TryParse(pair[1], out bool flag))
                {
                    _named[pair[0]] = new FsmBool { Value = flag };
                }
                else if (parts.Length == 3)
                {
                    _named[pair[0]] = new FsmVector3 { Value = new Vector3(Parse(parts[0]), Parse(parts[1]), Parse(parts[2])) };
                }
                else
                {
                    _named[pair[0]] = new FsmFloat { Value = Parse(pair[1]) };
                }
            }
        }

        private static float Parse(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        public FsmBool FindFsmBool(string name)
        {
            return _named.TryGetValue(name, out object v) ? v as FsmBool : null;
        }

        public FsmFloat FindFsmFloat(string name)
        {
            return _named.TryGetValue(name, out object v) ? v as FsmFloat : null;
        }

        public FsmVector3 FindFsmVector3(string name)
        {
            return _named.TryGetValue(name, out object v) ? v as FsmVector3 : null;
        }
    }

    public class FsmBool
    {
        public bool Value { get; set; }
    }

    public class FsmFloat
    {
        public float Value { get; set; }
    }

    public class FsmVector3
    {
        public Vector3 Value { get; set; }
    }
}
