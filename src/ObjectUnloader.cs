using UnityEngine;

public class ObjectUnloader : MonoBehaviour
{
    Rigidbody2D rb;
    SpriteRenderer sprite;
    CrateScript crate;
    RigidbodyConstraints2D constraints;
    byte checkTimer;
    /// <summary>
    /// Both are squared distances, compared against the squared distance to the camera. Past dist
    /// the body stops simulating and is hidden; past distTwo it is also frozen.
    /// </summary>
    public static float dist;
    public static float distTwo;
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sprite = GetComponent<SpriteRenderer>();
        crate = GetComponent<CrateScript>();
        if (rb)
        {
            constraints = rb.constraints;
        }
        // Random offset spreads checks across frames. A start of 0 wraps to 255 on the first
        // decrement, so that object's first recheck waits 255 frames.
        checkTimer = (byte)Random.Range(0, 20);
        CheckDistance();
    }
    public void CheckDistance()
	{
        float playerDist = ((Vector2)transform.position - (Vector2)Camera.main.transform.position).sqrMagnitude;
        bool sim = playerDist < dist;
        if (rb)
        {
            rb.simulated = sim;
            if (playerDist > distTwo)
            {
                rb.constraints = RigidbodyConstraints2D.FreezeAll;
            }
            else
            {
                // The body's own constraints are restored and the body woken only if this script froze it.
                if (rb.constraints == RigidbodyConstraints2D.FreezeAll)
                {
                    rb.constraints = constraints;
                    rb.WakeUp();
                }
            }
        }
        sprite.enabled = sim;
        if (crate)
        {
            crate.enabled = sim;
        }
	}
    void Update()
    {
        checkTimer--;
        if (checkTimer == 0)
        {
            // Rechecks every 30 frames after that.
            checkTimer = 30;
            CheckDistance();
        }
    }
}
