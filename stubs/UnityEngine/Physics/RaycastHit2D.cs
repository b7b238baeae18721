// Stand-in for the Unity engine: a ray or line cast's hit; true when something was hit.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform
        {
            get { return collider ? collider.transform : null; }
        }

        public Rigidbody2D rigidbody
        {
            get { return collider ? collider.attachedRigidbody : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider;
        }
    }
}
