// Stand-in for the Unity engine: MonoBehaviour, the base of game scripts (callbacks, coroutines, Invoke).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        // Between OnEnable and OnDisable.
        internal bool live;

        internal override void ResetCopy()
        {
            awoken = false;
            started = false;
            live = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            foreach (MethodInfo mi in Engine.Methods(GetType(), methodName))
            {
                int n = mi.GetParameters().Length;
                if (typeof(IEnumerator).IsAssignableFrom(mi.ReturnType) && n <= 1)
                {
                    var routine = (IEnumerator)Engine.Run(this, mi, n == 1 ? new[] { value } : null);
                    return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }
}
