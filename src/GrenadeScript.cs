/*
 * Launches a projectile along its right axis with a random spin. On a qualifying collision it
 * removes itself, raises an explosion at its last position and spawns an object that is destroyed
 * after 60 seconds.
 */
using UnityEngine;

public class GrenadeScript : MonoBehaviour {
    Vector2 lastPos;
    public float startSpeed;
    public void SetBody(BodyScript body) {
        origBody = body;
        // Stops the grenade from colliding with the given body's collider.
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), body.coll);
    }
    bool exploded;
    public float range;
    public float force;
    public float damage;
    public int fireAmount;
    public AudioClip explosionSound;
    BodyScript origBody;
    float timePassed = 0;
    private void Awake() {
        lastPos = transform.position;
    }
    void Start() {
        GetComponent<Rigidbody2D>().velocity = transform.right * startSpeed;
        GetComponent<Rigidbody2D>().angularVelocity = Random.Range(-20f, 20f);
    }
    void FixedUpdate() {
        timePassed += Time.fixedDeltaTime;
        // Steps back by velocity times 0.02, so at 10 units/s the explosion origin sits 0.2 units
        // behind the current position.
        lastPos = (Vector2)transform.position - GetComponent<Rigidbody2D>().velocity * 0.02f;
    }
    public GameObject objOnDestroy;
    private void OnCollisionEnter2D(Collision2D collision) {
        if (!exploded) {
            // During the first 0.1 s only hits on the Ground layer detonate it.
            if (timePassed > 0.1f || collision.gameObject.layer == LayerMask.NameToLayer("Ground")) {
                exploded = true;
                // Unity defers Destroy to the end of the frame, so gameObject and transform are
                // still usable on the next two lines.
                Destroy(gameObject);
                ExplosionHandler.CreateExplosion(gameObject, lastPos, range, force, damage, fireAmount, explosionSound);
                Destroy(Instantiate(objOnDestroy, transform.position, Quaternion.identity), 60f);
            }
        }
    }
}
