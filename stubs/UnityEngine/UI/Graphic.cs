// Stand-in for the Unity engine: Graphic, the base of UI elements with a colour (nothing is drawn).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
