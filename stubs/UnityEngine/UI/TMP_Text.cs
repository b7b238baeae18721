// Stand-in for the Unity engine: TMP_Text, the base of TextMeshPro texts.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text;
    }
}
