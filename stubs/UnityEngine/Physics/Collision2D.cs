// Stand-in for the Unity engine: what OnCollisionEnter2D/Stay2D/Exit2D receive, seen from the receiver.
namespace UnityEngine
{
    public class Collision2D
    {
        // collider is the other side.
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public Vector2 relativeVelocity;
        internal ContactPoint2D contact;

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public ContactPoint2D GetContact(int index)
        {
            return contact;
        }
    }
}
