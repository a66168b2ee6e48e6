// Stand-in for UnityEngine (not Unity's code): LayerMask - a layer bit mask and the built-in layer names.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] BuiltIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value { get; set; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(BuiltIn, layerName);
        }
    }
}
