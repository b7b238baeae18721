// Stand-in for the Unity engine: Material, an asset handed to renderers.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
