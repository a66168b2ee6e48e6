// Stand-in for UnityEngine (not Unity's code): GameObject - components, activation, tags, find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Lifecycle.GameObjects.Add(this);
            _transform = (Transform)Lifecycle.Create(typeof(Transform), this);
            _transform._awoken = true;
            _components.Add(_transform);
            Lifecycle.Components.Add(_transform);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf)
                {
                    return false;
                }
                Transform parent = _transform._parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get { return _tag; }
            // Null becomes "Untagged" in this stub, and any other string is stored as given; Unity
            // instead throws when the tag is not defined in the project's tag list.
            set { _tag = value ?? "Untagged"; }
        }

        /// <summary>
        /// Any int is kept as the layer here, unlike Unity, which accepts only layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, so an undefined tag just gives false; Unity
            // reports an error when asked to compare with a tag that is not defined.
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now)
                {
                    Lifecycle.ActivateHierarchy(this);
                }
                else
                {
                    Lifecycle.DeactivateHierarchy(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a Component type.", this);
                return null;
            }
            if (_destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    return ConvertToRectTransform();
                }
                return componentType.IsInstanceOfType(_transform) ? _transform : null;
            }
            if (componentType.IsAbstract || componentType.IsInterface || componentType.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of type '" + componentType.Name + "' because it is abstract.", this);
                return null;
            }
            if (!AllowsAnother(componentType))
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name
                    + " because such a component is already added to the game object!", this);
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in require._types)
                {
                    if (required != null && !required.IsAbstract && !required.IsInterface && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = Lifecycle.Create(componentType, this);
            if (component == null)
            {
                return null;
            }
            _components.Add(component);
            Lifecycle.Components.Add(component);
            if (activeInHierarchy)
            {
                Lifecycle.Awaken(component);
            }
            return component;
        }

        // [DisallowMultipleComponent] on the type or a base: no second component of that (base) type.
        private bool AllowsAnother(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.IsDefined(typeof(DisallowMultipleComponent), false) && GetComponent(t) != null)
                {
                    return false;
                }
            }
            return true;
        }

        private RectTransform ConvertToRectTransform()
        {
            Transform old = _transform;
            var rect = (RectTransform)Lifecycle.Create(typeof(RectTransform), this);
            rect._awoken = true;
            rect._localRotation = old._localRotation;
            rect._localScale = old._localScale;
            rect._parent = old._parent;
            if (old._parent != null)
            {
                int index = old._parent._children.IndexOf(old);
                old._parent._children[index] = rect;
            }
            foreach (Transform child in old._children)
            {
                child._parent = rect;
                rect._children.Add(child);
            }
            rect.localPosition = old._localPosition;
            _components[_components.IndexOf(old)] = rect;
            Lifecycle.Components[Lifecycle.Components.IndexOf(old)] = rect;
            _transform = rect;
            old._destroyed = true;
            return rect;
        }

        internal Component FirstComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            return FirstComponent(type);
        }

        public T GetComponent<T>()
        {
            return (T)(object)FirstComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            var list = new List<Component>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T)
                {
                    list.Add(c);
                }
            }
            return ToArray<T>(list);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component found = FirstComponent(type);
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in _transform._children)
            {
                found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list);
            return ToArray<T>(list);
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> into)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    into.Add(c);
                }
            }
            foreach (Transform child in _transform._children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, into);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component found = t.gameObject.FirstComponent(typeof(T));
                    if (found != null)
                    {
                        return (T)(object)found;
                    }
                }
            }
            return default(T);
        }

        private static T[] ToArray<T>(List<Component> list)
        {
            var array = new T[list.Count];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (T)(object)list[i];
            }
            return array;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rooted = name[0] == '/';
            string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (GameObject go in Lifecycle.GameObjects)
            {
                if (go.activeInHierarchy && MatchesPath(go._transform, parts, rooted))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] parts, bool rooted)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != parts[i])
                {
                    return false;
                }
                t = t._parent;
            }
            return !rooted || t == null;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined simply finds nothing here, so FindWithTag gives null; Unity
        /// throws for a tag that is not defined in the project's tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (GameObject go in Lifecycle.GameObjects)
            {
                if (go.activeInHierarchy && go._tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Lifecycle.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
            }
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!", this);
            }
        }

        private static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            bool received = Lifecycle.SendToObject(go, methodName, parameter);
            foreach (Transform child in go._transform._children.ToArray())
            {
                received |= Broadcast(child.gameObject, methodName, parameter);
            }
            return received;
        }

        internal override void DestroyNow()
        {
            Lifecycle.DestroyGameObject(this);
        }
    }
}
