// Stand-in for the Unity engine: TextMeshPro, text placed in the world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
