// Stand-in for the Unity engine: LineRenderer, keeps the points of its line.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }
}
