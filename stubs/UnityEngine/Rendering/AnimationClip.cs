// Stand-in for the Unity engine: AnimationClip, a named clip of a given length.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }
}
