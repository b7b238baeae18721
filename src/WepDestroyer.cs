/*
 * Shrinks the object by 3 scale units per second, then destroys it once its x scale drops below
 * zero.
 */
using UnityEngine;

public class WepDestroyer : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        transform.localScale -= Vector3.one * Time.deltaTime * 3f;
        if(transform.localScale.x < 0)
        {
            transform.localScale = Vector2.zero;
            Destroy(gameObject);
        }
    }
}
