// Stand-in for the Unity engine: Sprite, a rectangle of a texture at a pixel density.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public float pixelsPerUnit { get; private set; }

        internal static Sprite Create(Texture2D texture, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, pixelsPerUnit = pixelsPerUnit };
        }
    }
}
