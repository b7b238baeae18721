// Stand-in for the Unity engine: Volume, a post-processing volume holding a profile (nothing is drawn).
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        VolumeProfile instance;

        // Like the engine, asking for a profile that is not set creates an empty one.
        public VolumeProfile profile
        {
            get
            {
                if (instance == null)
                {
                    instance = ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return instance;
            }
        }
    }
}
