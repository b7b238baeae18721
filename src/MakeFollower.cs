/*
 * Makes the AI whose body overlaps this object's position follow the player, then destroys this
 * object.
 */
using UnityEngine;

public class MakeFollower : MonoBehaviour
{
    void Awake()
    {
        Collider2D col = Physics2D.OverlapCircle(transform.position, 0.2f);
        BodyScript body;
        if (col && col.TryGetComponent(out body) && body.GetComponentInParent<AIScript>())
        {
            body.GetComponentInParent<AIScript>().followPlayer = true;
        }
        Destroy(gameObject);
    }
}
