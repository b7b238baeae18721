// Stand-in for the Unity engine: one point of a 2D contact.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }
}
