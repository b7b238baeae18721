using UnityEngine;

public class ObjectUnloader : MonoBehaviour
{
    Rigidbody2D rb;
    SpriteRenderer sprite;
    CrateScript crate;
    RigidbodyConstraints2D constraints;
    byte checkTimer;
    /// <summary>
    /// Both are squared distances, compared against the squared distance to the camera. Past
    /// sqrUnloadDist the body stops simulating and is hidden; past sqrFreezeDist it is also frozen.
    /// </summary>
    public static float sqrUnloadDist;
    public static float sqrFreezeDist;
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
        float sqrCameraDist = ((Vector2)transform.position - (Vector2)Camera.main.transform.position).sqrMagnitude;
        bool sim = sqrCameraDist < sqrUnloadDist;
        if (rb)
        {
            rb.simulated = sim;
            if (sqrCameraDist > sqrFreezeDist)
            {
                rb.constraints = RigidbodyConstraints2D.FreezeAll;
            }
            else
            {
                // A fully frozen body, as this script leaves it, gets its own constraints back and is woken.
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
