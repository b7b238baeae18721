// Stand-in for the Unity engine: Input, as set by the host (Engine.SetKey etc.); edges are computed per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> wanted = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => held.Any(k => !before.Contains(k));

        internal static void Set(KeyCode key, bool down)
        {
            if (down)
            {
                wanted.Add(key);
            }
            else
            {
                wanted.Remove(key);
            }
        }

        internal static void NextFrame()
        {
            before = held;
            held = new HashSet<KeyCode>(wanted);
        }

        internal static void Reset()
        {
            wanted.Clear();
            held.Clear();
            before.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
