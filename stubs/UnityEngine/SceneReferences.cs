// Stand-in for UnityEngine (not Unity's code): the field values of a scene description that a scene file holds beyond
// plain values. A string given for a GameObject or component field is the path of an object of the same description
// ("Player/Cube", from a root's name; "Player/Cube:eButton" picks that component of it); a JSON object given for an asset
// field (AnimationClip, Texture, GUISkin, ...) makes that asset ("name" and its serialized fields), for a [Serializable]
// class or a struct it makes that value (its fields); a JSON array fills a List<T>. Fields are set once every object
// of the description exists, so a path may name an object that comes later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static partial class SceneDescription
    {
        private static readonly List<(Component, JsonElement)> s_fields = new List<(Component, JsonElement)>();
        private static List<GameObject> s_roots;

        private static void SetFields(List<GameObject> roots)
        {
            s_roots = roots;
            try
            {
                foreach ((Component component, JsonElement fields) in s_fields)
                {
                    SetFields(component, fields);
                }
            }
            finally
            {
                s_fields.Clear();
                s_roots = null;
            }
        }

        private static object ConvertData(JsonElement value, Type type)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (value.ValueKind == JsonValueKind.String && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                return Find(value.GetString(), type);
            }
            if (value.ValueKind == JsonValueKind.Array && typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                {
                    list.Add(Convert(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            object made = Activator.CreateInstance(type, true);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (JsonProperty property in value.EnumerateObject())
            {
                if (property.Name == "name" && made is Object asset)
                {
                    asset.name = property.Value.GetString();
                    continue;
                }
                FieldInfo field = null;
                for (Type t = type; field == null && t != null; t = t.BaseType)
                {
                    field = t.GetField(property.Name, flags | BindingFlags.DeclaredOnly);
                }
                if (field == null)
                {
                    throw new ArgumentException("No field '" + property.Name + "' on " + type.FullName + ".");
                }
                field.SetValue(made, Convert(property.Value, field.FieldType));
            }
            return made;
        }

        private static object Find(string path, Type type)
        {
            string[] parts = path.Split(':');
            string[] names = parts[0].Split(new[] { '/' }, 2);
            GameObject root = s_roots.Find(r => r.name == names[0]);
            Transform found = root == null ? null : names.Length == 1 ? root.transform : root.transform.Find(names[1]);
            if (found == null)
            {
                throw new ArgumentException("No object '" + parts[0] + "' in the scene description.");
            }
            if (type == typeof(GameObject))
            {
                return found.gameObject;
            }
            return found.GetComponent(parts.Length > 1 ? Resolve(parts[1]) : type);
        }
    }
}
