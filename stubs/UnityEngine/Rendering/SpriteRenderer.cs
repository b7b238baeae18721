// Stand-in for the Unity engine: SpriteRenderer, keeps what a sprite would be drawn with.
namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple,
        Tiled
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public SpriteDrawMode drawMode;
        public Vector2 size;
    }
}
