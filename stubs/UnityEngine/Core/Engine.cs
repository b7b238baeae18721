// Stand-in for the Unity engine: the host's entry point and the frame loop with every script callback.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> methods = new ConcurrentDictionary<(Type, string), MethodInfo[]>();
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> callbacks = new ConcurrentDictionary<(Type, string), MethodInfo>();
        static float fixedAccum;
        static bool inFrame;
        internal static string pendingScene;

        // Runs one frame: fixed steps with physics, Update, invokes, coroutines, LateUpdate, rendering, destroys.
        public static void Frame(float deltaTime)
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += deltaTime;
            // Real time advances only by the delta the host passes in, not by the wall clock as in
            // Unity, so real-time waits depend on the frames stepped.
            Time.realtimeSinceStartup += deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.NextFrame();
            float frameDelta = Time.deltaTime;

            fixedAccum += Time.deltaTime;
            // Catch-up is unbounded here: a long frame runs as many fixed steps as fit into it,
            // while Unity limits them through Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0 && fixedAccum >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Each("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            Each("Update");
            RunInvokes();
            Resume(c => c.frame < Time.frameCount && (c.wait == Coroutine.Wait.Frame
                || c.wait == Coroutine.Wait.Seconds && Time.time >= c.until
                || c.wait == Coroutine.Wait.Routine && c.waitFor.done));
            Each("LateUpdate");
            // OnWillRenderObject is called once per frame for each enabled renderer on an active
            // object, with no camera or visibility test; Unity calls it once for each camera that
            // sees the object.
            foreach (GameObject g in objects.ToArray())
            {
                Renderer r = g.GetComponent<Renderer>();
                if (r is not null && r.enabled && !g.destroyed && g.activeInHierarchy)
                {
                    foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (m.live && m.started)
                        {
                            Callback(m, "OnWillRenderObject");
                        }
                    }
                }
            }
            Resume(c => c.wait == Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
            inFrame = false;
            if (pendingScene != null)
            {
                SceneManager.Load();
            }
        }

        // Drops every object and all engine state, for a fresh start.
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            scripts.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            fixedAccum = 0;
            inFrame = false;
            pendingScene = null;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Resources.Reset();
            SceneManager.Reset();
            Application.Reset();
            Cursor.visible = true;
            GUIUtility.systemCopyBuffer = "";
            Physics2D.ResetState();
        }

        public static void SetKey(KeyCode key, bool held) => Input.Set(key, held);
        public static void SetMouseButton(int button, bool held) => Input.Set(KeyCode.Mouse0 + button, held);
        public static void SetMousePosition(Vector3 screenPosition) => Input.mousePosition = screenPosition;

        // Makes the object an asset (out of the scene) that Resources.Load finds under the path.
        public static void AddAsset(string path, Object asset)
        {
            if (asset is GameObject g)
            {
                MakeAsset(g);
            }
            Resources.Add(path, asset);
        }

        internal static void MakeAsset(GameObject g)
        {
            foreach (GameObject x in Tree(g))
            {
                x.isAsset = true;
                objects.Remove(x);
                foreach (MonoBehaviour m in x.components.OfType<MonoBehaviour>())
                {
                    scripts.Remove(m);
                    pendingStart.Remove(m);
                }
            }
        }

        internal static bool InFrame => inFrame;

        internal static IEnumerable<T> All<T>() where T : Component
        {
            foreach (GameObject g in objects.ToArray())
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is T t && !c.destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        // Methods of that name declared by the script's own classes (not the engine's), most derived first.
        internal static MethodInfo[] Methods(Type type, string name)
        {
            return methods.GetOrAdd((type, name), k =>
            {
                var list = new List<MethodInfo>();
                for (Type t = k.Item1; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(mi => mi.Name == k.Item2 && !mi.IsGenericMethodDefinition));
                }
                return list.ToArray();
            });
        }

        static MethodInfo Parameterless(Type type, string name)
        {
            return callbacks.GetOrAdd((type, name), k => Methods(k.Item1, k.Item2).FirstOrDefault(x => x.GetParameters().Length == 0));
        }

        internal static object Run(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // Calls a parameterless callback if the script has it; one returning IEnumerator runs as a coroutine.
        internal static void Callback(object target, string name)
        {
            // Any callback that returns IEnumerator becomes a coroutine here, including Update or
            // Awake; Unity allows this only for some messages such as Start.
            MethodInfo mi = Parameterless(target.GetType(), name);
            if (mi != null && Run(target, mi, null) is IEnumerator routine && target is MonoBehaviour m)
            {
                StartCoroutine(m, routine, null);
            }
        }

        static void Each(string name)
        {
            foreach (MonoBehaviour m in scripts.ToArray())
            {
                if (m.live && m.started && !m.destroyed)
                {
                    Callback(m, name);
                }
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour m in pendingStart.ToArray())
            {
                if (m.destroyed)
                {
                    pendingStart.Remove(m);
                }
                else if (m.live && !m.started)
                {
                    pendingStart.Remove(m);
                    m.started = true;
                    Callback(m, "Start");
                }
            }
        }

        // Awake and OnEnable on an active object, OnDisable (and its coroutines end) on an inactive one.
        internal static void Refresh(MonoBehaviour m)
        {
            if (m.destroyed || m.go.isAsset)
            {
                return;
            }
            if (m.go.activeInHierarchy)
            {
                if (!m.awoken)
                {
                    m.awoken = true;
                    pendingStart.Add(m);
                    Callback(m, "Awake");
                }
                if (m.enabled && !m.live && !m.destroyed && m.go.activeInHierarchy)
                {
                    m.live = true;
                    Callback(m, "OnEnable");
                }
            }
            else if (m.live)
            {
                m.live = false;
                StopCoroutines(c => c.owner == m);
                Callback(m, "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.isAsset || g.destroyed)
            {
                return;
            }
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray())
            {
                Refresh(m);
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        // Disabling a script calls OnDisable but leaves its coroutines running, as in the engine.
        internal static void EnabledChanged(MonoBehaviour m)
        {
            if (m.enabled)
            {
                Refresh(m);
            }
            else if (m.live)
            {
                m.live = false;
                Callback(m, "OnDisable");
            }
        }

        // Puts a copied hierarchy into the scene and wakes it.
        internal static void AddTree(GameObject g)
        {
            AddObjects(g);
            RefreshTree(g);
        }

        static void AddObjects(GameObject g)
        {
            foreach (GameObject x in Tree(g))
            {
                objects.Add(x);
                scripts.AddRange(x.components.OfType<MonoBehaviour>());
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.go.isAsset || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                c.frame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        c.wait = Coroutine.Wait.Seconds;
                        c.until = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case Coroutine other:
                        c.wait = Coroutine.Wait.Routine;
                        c.waitFor = other;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && ready(c))
                {
                    Step(c);
                }
            }
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToArray())
            {
                Finish(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Remove(i) || i.owner.destroyed)
                {
                    continue;
                }
                MethodInfo mi = Parameterless(i.owner.GetType(), i.method);
                if (mi == null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
                else
                {
                    Run(i.owner, mi, null);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                destroyQueue.RemoveAll(d => d.due <= Time.time);
                foreach ((Object obj, float _) in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        // OnDisable, then OnDestroy for scripts that woke; then the objects are gone (equal null).
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            var gone = obj is GameObject g ? Tree(g) : new List<GameObject>();
            var comps = obj is Component single ? new List<Component> { single } : gone.SelectMany(x => x.components).ToList();
            foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>())
            {
                if (m.live)
                {
                    m.live = false;
                    Callback(m, "OnDisable");
                }
            }
            foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>())
            {
                if (m.awoken)
                {
                    Callback(m, "OnDestroy");
                }
            }
            foreach (Component c in comps)
            {
                c.destroyed = true;
                if (obj is Component)
                {
                    c.go.components.Remove(c);
                }
                if (c is MonoBehaviour m)
                {
                    scripts.Remove(m);
                    pendingStart.Remove(m);
                    StopCoroutines(x => x.owner == m);
                    CancelInvokes(m, null);
                }
            }
            if (obj is GameObject root)
            {
                root.transform.Link(null);
                foreach (GameObject x in gone)
                {
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            obj.destroyed = true;
        }

        // The object and all its descendants, parents first.
        static List<GameObject> Tree(GameObject g)
        {
            return g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
        }
    }
}
