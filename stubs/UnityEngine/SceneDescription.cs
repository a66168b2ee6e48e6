// Stand-in for UnityEngine (not Unity's code): builds the objects of a scene description (the stand-in's scene and
// prefab format) and fills what a scene file would have wired: every null [SerializeField] or public field of a
// UnityEngine.Object type gets a blank placeholder; a field of an abstract type gets the first such component on
// the object or its children. Format: a JSON array of objects
//   { "name": "Canvas", "tag": "Untagged", "active": true, "components": ["Canvas", "Ns.Type"], "children": [ ... ] }
// A component entry may instead be { "type": "Ns.Type", "fields": { "_url": "media/clip.mp4", "_autoPlay": true } }:
// those serialized or public fields are set (string, number, bool, enum by name, arrays of these) before the wiring.
// A child named as a field ("_thumbImage") that holds a component of the field's type fills it in place of a placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static partial class SceneDescription
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // The root objects, awake (if active) once everything in the description is built and wired.
        internal static List<GameObject> Build(string json)
        {
            return Build(json, true);
        }

        // activate false: the roots stay inactive (a prefab asset); their "active" flags are returned in place.
        internal static List<GameObject> Build(string json, bool activate)
        {
            var roots = new List<GameObject>();
            var active = new List<bool>();
            var components = new List<Component>();
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (JsonElement element in document.RootElement.EnumerateArray())
                {
                    GameObject root = Create(element, null, components, out bool isActive);
                    roots.Add(root);
                    active.Add(isActive);
                }
                SetFields(roots);
            }
            foreach (Component component in components)
            {
                Wire(component, false);
            }
            foreach (Component component in components)
            {
                Wire(component, true);
            }
            for (int i = 0; i < roots.Count; i++)
            {
                if (activate)
                {
                    roots[i].SetActive(active[i]);
                }
                else
                {
                    Prefabs.s_active.AddOrUpdate(roots[i], active[i] ? Prefabs.Active : null);
                }
            }
            return roots;
        }

        private static GameObject Create(JsonElement element, Transform parent, List<Component> components, out bool active)
        {
            var go = new GameObject(element.TryGetProperty("name", out JsonElement name) ? name.GetString() : "New Game Object");
            active = !element.TryGetProperty("active", out JsonElement flag) || flag.GetBoolean();
            if (parent == null)
            {
                go.SetActive(false);
            }
            else
            {
                go.transform.SetParent(parent, false);
                go.SetActive(active);
            }
            if (element.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (element.TryGetProperty("components", out JsonElement types))
            {
                foreach (JsonElement type in types.EnumerateArray())
                {
                    bool withFields = type.ValueKind == JsonValueKind.Object;
                    Component component = go.AddComponent(Resolve(withFields ? type.GetProperty("type").GetString() : type.GetString()));
                    if (withFields && type.TryGetProperty("fields", out JsonElement fields))
                    {
                        s_fields.Add((component, fields));
                    }
                }
            }
            components.AddRange(go._components);
            if (element.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    Create(child, go.transform, components, out _);
                }
            }
            return go;
        }

        private static void SetFields(Component component, JsonElement fields)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (JsonProperty value in fields.EnumerateObject())
            {
                FieldInfo field = null;
                for (Type type = component.GetType(); field == null && type != null; type = type.BaseType)
                {
                    field = type.GetField(value.Name, flags | BindingFlags.DeclaredOnly);
                }
                if (field == null)
                {
                    throw new ArgumentException("No field '" + value.Name + "' on " + component.GetType().FullName + ".");
                }
                field.SetValue(component, Convert(value.Value, field.FieldType));
            }
        }

        private static object Convert(JsonElement value, Type type)
        {
            if (type.IsArray)
            {
                JsonElement[] items = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Convert(items[i], type.GetElementType()), i);
                }
                return array;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.GetString());
            }
            if (type == typeof(string))
            {
                return value.ValueKind == JsonValueKind.Null ? null : value.GetString();
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (value.ValueKind != JsonValueKind.Number)
            {
                return ConvertData(value, type);
            }
            return System.Convert.ChangeType(value.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
        }

        // A component type by full name, or by its name alone when that is unique (engine and script assemblies).
        internal static Type Resolve(string typeName)
        {
            if (s_types.TryGetValue(typeName, out Type found))
            {
                return found;
            }
            var named = new List<Type>();
            foreach (Type type in typeof(Component).Assembly.GetTypes().Concat(EngineHost.ScriptTypes()))
            {
                if (typeof(Component).IsAssignableFrom(type) && type.FullName == typeName)
                {
                    found = type;
                }
                else if (typeof(Component).IsAssignableFrom(type) && type.Name == typeName)
                {
                    named.Add(type);
                }
            }
            if (found == null && named.Count != 1)
            {
                throw new ArgumentException((named.Count == 0 ? "No component type named '" : "Ambiguous component type name '") + typeName + "'.");
            }
            s_types[typeName] = found = found ?? named[0];
            return found;
        }

        // Concrete pass: blank placeholders. Abstract pass: the first component of that type on the object or below.
        private static void Wire(Component component, bool abstractTypes)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = component.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    Type fieldType = field.FieldType;
                    bool serialized = (field.IsPublic && !field.IsNotSerialized) || field.IsDefined(typeof(SerializeField), true);
                    if (!serialized || !typeof(Object).IsAssignableFrom(fieldType) || fieldType.IsAbstract != abstractTypes
                        || field.GetValue(component) != null)
                    {
                        continue;
                    }
                    object value = abstractTypes
                        ? component.gameObject.GetComponentInChildren(fieldType, true)
                        : Placeholder(component, field.Name, fieldType);
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }

        private static Object Placeholder(Component owner, string name, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform named = owner.transform.Find(name);
                if (named != null && (type == typeof(GameObject) || named.GetComponent(type)))
                {
                    return type == typeof(GameObject) ? (Object)named.gameObject : named.GetComponent(type);
                }
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                return type == typeof(GameObject) ? (Object)child : child.AddComponent(type);
            }
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? (Object)Activator.CreateInstance(type, true)
                : null;
        }
    }
}
