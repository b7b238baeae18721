// Stand-in for the Unity engine: EventSystem, the UI event dispatcher an event belongs to.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
