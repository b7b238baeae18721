// Stand-in for the Unity engine: a water effector, kept as data only (nothing floats).
namespace UnityEngine
{
    public class BuoyancyEffector2D : Behaviour
    {
        // The fluid's surface height above the object's position.
        public float surfaceLevel;
    }
}
