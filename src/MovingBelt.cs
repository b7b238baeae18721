/*
 * Gives its Rigidbody2D a constant velocity each physics step while resetting its local position
 * every frame and step, so the belt stays put.
 */
using UnityEngine;

public class MovingBelt : MonoBehaviour
{
    Vector2 origPos;
    public Vector2 speed;
    Rigidbody2D rb;
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        origPos = transform.localPosition;
    }

    private void LateUpdate()
    {
        transform.localPosition = origPos;
    }

    private void FixedUpdate()
    {
        rb.velocity = speed;
        transform.localPosition = origPos;
    }
}
