// Stand-in for the Unity engine: PointerEventData, what a pointer event carries.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
