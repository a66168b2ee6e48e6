// Stand-in for UnityEngine (not Unity's code): the copy made by Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Copies the hierarchy and its components; serialized fields (engine components: all non-readonly fields)
    // are copied shallowly, references into the copied hierarchy (also inside Object arrays and lists) point
    // to the copies. Awake/OnEnable run on the copy once it is complete.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy._activeSelf = Prefabs.ActiveOf(source);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            Transform t = copy._transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null && worldPositionStays)
            {
                t.position = source._transform.position;
                t.rotation = source._transform.rotation;
            }
            if (copy.activeInHierarchy)
            {
                Lifecycle.ActivateHierarchy(copy);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            foreach (Component component in source._components)
            {
                if (component._destroyed)
                {
                    continue;
                }
                Component copy;
                if (component is Transform transform)
                {
                    copy = transform is RectTransform ? go.AddComponent<RectTransform>() : go._transform;
                    go._transform.CopyLayoutFrom(transform);
                }
                else
                {
                    copy = Lifecycle.Create(component.GetType(), go);
                    if (copy == null)
                    {
                        continue;
                    }
                    go._components.Add(copy);
                    Lifecycle.Components.Add(copy);
                }
                copy.hideFlags = component.hideFlags;
                map[component] = copy;
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy._transform._parent = go._transform;
                go._transform._children.Add(childCopy._transform);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = from.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (!engine && !field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            Type type = value?.GetType();
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            // Any other value is handed to the copy as the same instance the original holds,
            // including a list or array of non-Object elements and an instance of a serializable
            // class. Unity's Instantiate gives the copy its own instances of such serialized
            // values.
            return value;
        }
    }
}
