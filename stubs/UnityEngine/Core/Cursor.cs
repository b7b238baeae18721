// Stand-in for the Unity engine: Cursor, whether the pointer shows.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
