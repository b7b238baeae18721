using UnityEngine;

public class TestScript : MonoBehaviour
{
    
    // Update is called once per frame
    void Update()
    {
        // Casts a ray every frame and does nothing with the hits.
        foreach (var hit in Physics2D.RaycastAll(transform.position, Vector2.left))
        {
        }
    }
}
