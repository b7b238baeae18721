// Stand-in for the Unity engine: Canvas, the root of a UI (nothing is drawn).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
