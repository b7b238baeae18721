// Stand-in for the Unity engine: 3D physics settings (only gravity is kept).
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
