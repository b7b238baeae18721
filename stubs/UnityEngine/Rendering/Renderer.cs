// Stand-in for the Unity engine: Renderer, the base of everything drawn (nothing is drawn here).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}
