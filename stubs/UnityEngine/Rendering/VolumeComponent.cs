// Stand-in for the Unity engine: VolumeComponent, one effect of a volume profile.
namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }
}
