// Stand-in for UnityEngine (not Unity's code): internal object registry, messages by name, activation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<KeyValuePair<Object, float>> DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> MethodCache = new Dictionary<(Type, string), MethodInfo[]>();

        [ThreadStatic]
        private static GameObject s_pendingOwner;

        internal static GameObject PendingOwner
        {
            get { return s_pendingOwner; }
        }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject previous = s_pendingOwner;
            s_pendingOwner = owner;
            try
            {
                var component = (Component)Activator.CreateInstance(type, true);
                component._gameObject = owner;
                return component;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, owner);
                return null;
            }
            catch (MissingMethodException e)
            {
                Debug.LogException(e, owner);
                return null;
            }
            finally
            {
                s_pendingOwner = previous;
            }
        }

        // Methods of that name (at most one parameter) declared on the most derived type that has any.
        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            lock (MethodCache)
            {
                if (MethodCache.TryGetValue((type, name), out MethodInfo[] found))
                {
                    return found;
                }
                found = Array.Empty<MethodInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    var list = new List<MethodInfo>();
                    foreach (MethodInfo m in t.GetMethods(flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            list.Add(m);
                        }
                    }
                    if (list.Count > 0)
                    {
                        found = list.ToArray();
                        break;
                    }
                }
                MethodCache[(type, name)] = found;
                return found;
            }
        }

        // Calls the message if the component declares it; false if it has no such method.
        internal static bool TryCall(Component target, string name, object arg, out object result)
        {
            result = null;
            MethodInfo[] methods = FindMethods(target.GetType(), name);
            if (methods.Length == 0)
            {
                return false;
            }
            MethodInfo pick = null;
            object[] args = null;
            if (arg != null)
            {
                pick = Array.Find(methods, m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
                args = new[] { arg };
            }
            if (pick == null)
            {
                pick = Array.Find(methods, m => m.GetParameters().Length == 0);
                args = null;
            }
            if (pick == null && arg == null)
            {
                pick = methods[0];
                Type parameter = pick.GetParameters()[0].ParameterType;
                args = new[] { parameter.IsValueType ? Activator.CreateInstance(parameter) : null };
            }
            if (pick == null)
            {
                Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name
                    + ": the argument " + arg.GetType().Name + " does not fit its parameter.", target);
                return true;
            }
            try
            {
                result = pick.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            return true;
        }

        internal static object Send(Component target, string name, object arg = null)
        {
            TryCall(target, name, arg, out object result);
            return result;
        }

        // SendMessage target: every MonoBehaviour of the object; a returned IEnumerator is started as a coroutine.
        internal static bool SendToObject(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !c._destroyed && TryCall(c, name, value, out object result))
                {
                    received = true;
                    if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            return received;
        }

        // Awake (once) then OnEnable, for a component whose object is active in the hierarchy.
        internal static void Awaken(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake");
            }
            if (!c._destroyed && !c._enableCalled && c.IsEnabledForMessages && c._gameObject.activeInHierarchy)
            {
                c._enableCalled = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Disable(Component c)
        {
            if (c._enableCalled)
            {
                c._enableCalled = false;
                Send(c, "OnDisable");
            }
        }

        internal static void ActivateHierarchy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c._destroyed)
                {
                    Awaken(c);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child.gameObject._activeSelf && go.activeInHierarchy)
                {
                    ActivateHierarchy(child.gameObject);
                }
            }
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                {
                    Scheduler.StopCoroutines(mb, r => true);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    DeactivateHierarchy(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._destroyed || !b._awoken || b._gameObject == null || !b._gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                if (!b._enableCalled)
                {
                    b._enableCalled = true;
                    Send(b, "OnEnable");
                }
            }
            else
            {
                Disable(b);
            }
        }

        internal static void QueueDestroy(Object obj, float due)
        {
            DestroyQueue.Add(new KeyValuePair<Object, float>(obj, due));
        }

        internal static void ProcessDestroyQueue()
        {
            for (int pass = 0; pass < 10 && DestroyQueue.Count > 0; pass++)
            {
                List<KeyValuePair<Object, float>> due = DestroyQueue.FindAll(e => e.Value <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                DestroyQueue.RemoveAll(e => e.Value <= Time.time);
                foreach (KeyValuePair<Object, float> entry in due)
                {
                    if (entry.Key)
                    {
                        entry.Key.DestroyNow();
                    }
                }
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go._destroyed || go._destroying)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                DeactivateHierarchy(go);
            }
            DestroyTree(go);
            go._transform._parent?._children.Remove(go._transform);
        }

        private static void DestroyTree(GameObject go)
        {
            go._destroying = true;
            foreach (Component c in go._components.ToArray())
            {
                if (c._awoken && !c._destroyed)
                {
                    Send(c, "OnDestroy");
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go._components)
            {
                Forget(c);
            }
            go._destroyed = true;
        }

        internal static void DestroyComponent(Component c)
        {
            if (c._destroyed || c._destroying)
            {
                return;
            }
            c._destroying = true;
            Disable(c);
            if (c._awoken)
            {
                Send(c, "OnDestroy");
            }
            Forget(c);
            c._gameObject?._components.Remove(c);
        }

        private static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Scheduler.StopCoroutines(mb, r => true);
                Scheduler.CancelInvokes(mb, null);
            }
            c._destroyed = true;
        }

        internal static void Compact()
        {
            GameObjects.RemoveAll(g => g._destroyed);
            Components.RemoveAll(c => c._destroyed);
        }

        // Destroys every object (OnDisable/OnDestroy only) and forgets all pending destroys.
        internal static void DestroyAll()
        {
            for (int pass = 0; pass < 10 && GameObjects.Count > 0; pass++)
            {
                foreach (GameObject go in GameObjects.ToArray())
                {
                    if (!go._destroyed && go._transform._parent == null)
                    {
                        DestroyGameObject(go);
                    }
                }
                Compact();
            }
            foreach (GameObject go in GameObjects)
            {
                go._destroyed = true;
            }
            foreach (Component c in Components)
            {
                c._destroyed = true;
            }
            GameObjects.Clear();
            Components.Clear();
            DestroyQueue.Clear();
        }
    }
}
