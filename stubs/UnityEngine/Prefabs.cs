// Stand-in for UnityEngine (not Unity's code): prefabs. Resources.Load<GameObject>("Views/<Name>") reads
// Resources/Views/<Name>.prefab, a scene description with one root; the asset's root stays out of the running
// scene (never awake) and Instantiate builds a fresh, running copy with the root's "active" flag.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Prefabs
    {
        internal static readonly object Active = new object();

        // Prefab asset roots; the value is Active when the description's root is active.
        internal static readonly ConditionalWeakTable<GameObject, object> s_active = new ConditionalWeakTable<GameObject, object>();

        [ModuleInitializer]
        internal static void Register()
        {
            Resources.AddLoader(typeof(GameObject), f => f.EndsWith(".prefab"), Read);
        }

        private static Object Read(string file)
        {
            List<GameObject> roots = SceneDescription.Build(File.ReadAllText(file), false);
            roots[0].name = Path.GetFileNameWithoutExtension(file);
            return roots[0];
        }

        // The active flag a copy of this object takes: the prefab root's from its description, else its own.
        internal static bool ActiveOf(GameObject source)
        {
            return s_active.TryGetValue(source, out object active) ? active != null : source._activeSelf;
        }
    }
}
