// Stand-in for the Unity engine: the base of the 2D colliders, each seen as an axis-aligned box.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal virtual Vector2 Size
        {
            get { return Vector2.zero; }
        }

        // The world box around the shape: offset and size follow the transform's scale, and a turned box grows to hold its corners.
        internal void GetBox(out Vector2 min, out Vector2 max)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale, r = t.right, u = t.up;
            Vector2 c = t.TransformPoint(offset);
            float ex = Size.x * Mathf.Abs(s.x) / 2, ey = Size.y * Mathf.Abs(s.y) / 2;
            Vector2 e = new Vector2(Mathf.Abs(r.x) * ex + Mathf.Abs(u.x) * ey, Mathf.Abs(r.y) * ex + Mathf.Abs(u.y) * ey);
            min = c - e;
            max = c + e;
        }

        public bool OverlapPoint(Vector2 point)
        {
            GetBox(out Vector2 min, out Vector2 max);
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }

        public int GetContacts(Collider2D[] results)
        {
            return Physics2D.GetContacts(this, results);
        }
    }
}
