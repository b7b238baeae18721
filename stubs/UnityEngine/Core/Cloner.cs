// Stand-in for the Unity engine: Instantiate's copying (references inside the copied hierarchy point at the copies).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool hasParent, Vector3? position, Quaternion? rotation)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>();
            if (original is not GameObject && original is not Component)
            {
                Object copy = original.ShallowCopy();
                copy.objName += "(Clone)";
                FixFields(copy, map, 0);
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Value is Component c)
                {
                    FixFields(c, map, 0);
                }
            }
            root.objName += "(Clone)";
            Transform t = root.transform;
            t.Link(hasParent ? parent : null);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (!hasParent)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            Engine.AddTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source);
            map[source] = g;
            foreach (Component c in source.components)
            {
                Component k = c.CopyFor(g);
                g.components.Add(k);
                map[c] = k;
            }
            g.transform = (Transform)g.components[0];
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map);
            }
            return g;
        }

        static FieldInfo[] Fields(Type type)
        {
            return fields.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (; t != null; t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.FieldType.IsValueType && f.FieldType != typeof(string)));
                }
                return list.ToArray();
            });
        }

        static void FixFields(object obj, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                object r = Remap(v, map, depth);
                if (!ReferenceEquals(v, r))
                {
                    f.SetValue(obj, r);
                }
            }
        }

        // Objects in the copied hierarchy map to their copies; serialized containers and [Serializable] classes are copied.
        static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null:
                case string:
                case Delegate:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out object c) ? c : o;
                case UnityEventBase e:
                    // A UnityEvent field becomes a new, empty event of the same type, so listeners
                    // on the original do not reach the copy. Unity, by contrast, copies an event's
                    // serialized persistent listeners into the clone.
                    return Activator.CreateInstance(e.GetType());
                case Array a when a.Rank == 1:
                    var array = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
                        }
                    }
                    return array;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                bool values = t.GetGenericArguments()[0].IsValueType;
                foreach (object item in (IList)v)
                {
                    list.Add(values ? item : Remap(item, map, depth + 1));
                }
                return list;
            }
            if (depth < 8 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object copy = memberwiseClone.Invoke(v, null);
                FixFields(copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
