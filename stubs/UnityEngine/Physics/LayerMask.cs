// Stand-in for the Unity engine: layer masks and layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        // Names the project would define in its settings get the next free index from 8 as first asked for.
        static readonly Dictionary<string, int> named = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(builtIn, layerName);
            if (i < 0 && !named.TryGetValue(layerName, out i))
            {
                i = named[layerName] = 8 + named.Count;
            }
            return i;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                mask |= 1 << NameToLayer(n);
            }
            return mask;
        }

        internal static void ResetNames()
        {
            named.Clear();
        }
    }
}
