// Stand-in for the Unity engine: DepthOfField, a blur effect's parameters.

namespace UnityEngine.Rendering.Universal
{
    public class DepthOfField : VolumeComponent
    {
        public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
    }
}
