// Stand-in for the Unity engine: PixelPerfectCamera, its reference resolution.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class PixelPerfectCamera : MonoBehaviour
    {
        public int refResolutionX = 320;
        public int refResolutionY = 180;
    }
}
