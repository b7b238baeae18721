// Stand-in for the Unity engine: SceneManager; loading a scene drops the scene's objects (not those kept with DontDestroyOnLoad).
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        const string FirstScene = "SampleScene";
        static string active = FirstScene;

        public static Scene GetActiveScene() => new Scene { name = active };

        // As in the engine, a load asked for during a frame happens when the frame ends.
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
            if (!Engine.InFrame)
            {
                Load();
            }
        }

        internal static void Load()
        {
            active = Engine.pendingScene;
            Engine.pendingScene = null;
            foreach (GameObject g in Engine.objects.Where(g => g.transform.parent is null && !g.keepOnLoad).ToArray())
            {
                Engine.DestroyNow(g);
            }
            Time.timeSinceLevelLoad = 0;
        }

        internal static void Reset() => active = FirstScene;
    }
}
