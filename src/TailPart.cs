/*
 * On contact with a non-kinematic rigidbody, permanently disables collision between this collider
 * and that one. Only static or kinematic objects keep colliding with it.
 */
using UnityEngine;

public class TailPart : MonoBehaviour
{
	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.rigidbody && !collision.rigidbody.isKinematic)
		{
			Physics2D.IgnoreCollision(GetComponent<Collider2D>(), collision.collider, true);
		}
	}

}
