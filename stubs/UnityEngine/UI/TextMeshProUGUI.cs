// Stand-in for the Unity engine: TextMeshProUGUI, text on a UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
