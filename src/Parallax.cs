/*
 * Makes this object trail the main camera by a set fraction of its movement.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public float OriginToCameraAmount;
    public Vector2 offset;

    public Transform camToFollow;

    private void Start()
    {
        camToFollow = Camera.main.transform;
    }

    private void LateUpdate()
    {
        // The amount is clamped to 0..1, so at 0.5 a camera at (10,4) puts this object at (5,2)
        // plus offset, with z set to 0.
        transform.position = Vector2.Lerp(Vector2.zero, camToFollow.position, OriginToCameraAmount) + offset;
    }
}
