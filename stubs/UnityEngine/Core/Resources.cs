// Stand-in for the Unity engine: Resources, loading what the host added, then files under the output's Resources/, else a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> added = new Dictionary<string, List<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (added.TryGetValue(path, out List<Object> list))
            {
                foreach (Object o in list)
                {
                    Object r = Fit(o, type);
                    if (r)
                    {
                        return r;
                    }
                }
            }
            Object file = FromFile(path);
            Object fit = Fit(file, type);
            if (fit)
            {
                return fit;
            }
            // An untyped load under Sounds/ can only be a sound.
            if (type == typeof(Object))
            {
                type = path.StartsWith("Sounds/") ? typeof(AudioClip) : typeof(GameObject);
            }
            // When no added asset or file fits, this stub returns a blank placeholder, where
            // Unity's Resources.Load returns null. The placeholder is cached by path and type, and
            // remade only if the cached one has been destroyed. Its name is the last path segment:
            // "Sounds/Hit" gives an AudioClip named "Hit".
            string key = path + "|" + type.FullName;
            if (!loaded.TryGetValue(key, out Object blank) || !blank)
            {
                loaded[key] = blank = Placeholder(type, path.Substring(path.LastIndexOf('/') + 1));
            }
            return blank;
        }

        // Everything added under the folder, then the files in it.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            var found = new List<T>();
            foreach (KeyValuePair<string, List<Object>> pair in added.Where(p => p.Key.StartsWith(prefix) || p.Key == path))
            {
                found.AddRange(pair.Value.Select(o => Fit(o, typeof(T))).OfType<T>().Where(o => o));
            }
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => Path.GetExtension(f) is "" or ".txt").OrderBy(f => f))
                {
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    rel = rel.EndsWith(".txt") ? rel.Substring(0, rel.Length - 4) : rel;
                    if (Fit(FromFile(rel), typeof(T)) is T t && !found.Contains(t))
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        static Object Fit(Object o, Type type)
        {
            if (!o)
            {
                return null;
            }
            if (type.IsInstanceOfType(o))
            {
                return o;
            }
            return o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        // A .txt file is a TextAsset; a file without extension is a prefab listing its component types one a line.
        static Object FromFile(string path)
        {
            if (loaded.TryGetValue(path, out Object o) && o)
            {
                return o;
            }
            string f = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if (File.Exists(f + ".txt"))
            {
                o = new TextAsset(File.ReadAllText(f + ".txt")) { name = name };
            }
            else if (File.Exists(f))
            {
                var g = new GameObject(name);
                Engine.MakeAsset(g);
                foreach (string line in File.ReadAllLines(f).Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    Type t = FindType(line);
                    if (t == null)
                    {
                        Debug.LogError("Prefab " + path + ": no component type " + line);
                    }
                    else
                    {
                        g.AddComponent(t);
                    }
                }
                o = g;
            }
            else
            {
                return null;
            }
            loaded[path] = o;
            return o;
        }

        static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out Type found))
            {
                found = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a =>
                    {
                        try
                        {
                            return a.GetTypes();
                        }
                        catch (System.Reflection.ReflectionTypeLoadException e)
                        {
                            return e.Types.Where(t => t != null).ToArray();
                        }
                    })
                    .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                types[name] = found;
            }
            return found;
        }

        // Missing art: a blank asset of the asked type named after the path.
        static Object Placeholder(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject))
            {
                var g = new GameObject(name);
                Engine.MakeAsset(g);
                g.SetActive(false);
                return g;
            }
            if (type == typeof(AudioClip))
            {
                o = AudioClip.Create(name, 44100, 1, 44100, false);
            }
            else if (type == typeof(Sprite))
            {
                o = Sprite.Create(new Texture2D(32, 32) { name = name }, 32);
            }
            else if (type == typeof(Texture2D))
            {
                o = new Texture2D(32, 32);
            }
            else if (type == typeof(Material))
            {
                o = new Material();
            }
            else if (type == typeof(TextAsset))
            {
                o = new TextAsset("");
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                o = ScriptableObject.CreateInstance(type);
            }
            else
            {
                return null;
            }
            o.name = name;
            return o;
        }

        internal static void Add(string path, Object asset)
        {
            if (!added.TryGetValue(path, out List<Object> list))
            {
                added[path] = list = new List<Object>();
            }
            list.Add(asset);
        }

        internal static void Reset()
        {
            added.Clear();
            loaded.Clear();
        }
    }
}
