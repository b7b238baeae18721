// Stand-in for the Unity engine: GameObject, a named holder of components with a place in the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // An asset (a prefab or a Resources object) is not in the scene: no callbacks, not found.
        internal bool isAsset;
        internal bool keepOnLoad;
        bool active = true;

        /// <summary>
        /// Any string can be stored here, unlike Unity, whose tag property throws when given a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; internal set; }

        public GameObject(string name, params Type[] components)
        {
            objName = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // A bare copy for Instantiate: no transform yet and not in the scene.
        internal GameObject(GameObject source)
        {
            objName = source.objName;
            tag = source.tag;
            layer = source.layer;
            active = source.active;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Engine.RefreshTree(this);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour)
            {
                Serialize(c);
            }
            Attach(c);
            if (c is MonoBehaviour m && !isAsset)
            {
                Engine.scripts.Add(m);
                Engine.Refresh(m);
            }
            return c;
        }

        // As the engine's serializer does, serialized lists, arrays and strings left null start empty.
        static void Serialize(Component c)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && f.GetValue(c) == null)
                    {
                        if (f.FieldType.IsArray)
                        {
                            f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        }
                        else if (f.FieldType == typeof(string) || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            f.SetValue(c, f.FieldType == typeof(string) ? "" : Activator.CreateInstance(f.FieldType));
                        }
                    }
                }
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy)
            {
                return;
            }
            found.AddRange(g.components.OfType<T>());
            foreach (Transform child in g.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        // Calls the named method on every script of this object: with the value if it takes one argument, else without.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is not MonoBehaviour m || m.destroyed)
                    {
                        continue;
                    }
                    MethodInfo pick = null;
                    object[] args = null;
                    MethodInfo[] found = Engine.Methods(m.GetType(), methodName);
                    foreach (MethodInfo mi in found)
                    {
                        ParameterInfo[] ps = mi.GetParameters();
                        if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        {
                            pick = mi;
                            args = new[] { value };
                            break;
                        }
                        if (ps.Length == 0 && pick == null)
                        {
                            pick = mi;
                        }
                    }
                    if (found.Length > 0)
                    {
                        received = true;
                        if (pick == null)
                        {
                            Debug.LogError("Failed to call function " + methodName + " of class " + m.GetType().Name + ": its parameters don't fit the message.");
                        }
                        else
                        {
                            Engine.Run(m, pick, args);
                        }
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
