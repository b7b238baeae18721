/*
 * Moves a projectile along a drooping arc and casts a short ray ahead of it each frame. The first
 * hit that is ground, or a body or limb whose team differs from ignoreTeam, spawns a splash,
 * pushes any hit rigidbody, plays a splat and sticks the sprite to the target. Body and limb hits
 * also slow the target, damage it and show a damage number. The script then removes itself, so the
 * stuck sprite stops moving.
 */
using UnityEngine;

public class WebScript : MonoBehaviour
{
    public float speed = 100;
    public string ignoreTeam;
    public Sprite groundSprite;
    public Sprite bodySprite;
    /// <summary>
    /// Extra vertical speed on top of the forward motion; it starts at zero and grows by a tenth of
    /// the 2D gravity each second.
    /// </summary>
    private float downVel;

    float timeFlying;
    void Update()
    {
        timeFlying += Time.deltaTime;
        // After five seconds with no hit, the whole object is removed; Destroy is deferred, so the
        // rest of this frame still runs.
        if (timeFlying > 5)
        {
            Destroy(gameObject);
        }
        transform.position += transform.right * speed * Time.deltaTime;
        downVel += Time.deltaTime * Physics2D.gravity.y * 0.1f;
        transform.position += Vector3.up * downVel * Time.deltaTime;
        // The heading follows the combined velocity, so the sprite points along its arc and later
        // forward motion bends downward.
        Vector2 tangDir = (transform.right * speed + Vector3.up * downVel).normalized;
        transform.right = tangDir;
        // A further 10 degrees per second of clockwise turn tips the nose down more.
        transform.eulerAngles -= new Vector3(0, 0, Time.deltaTime * 10);
        // Only a ray of length 1 is checked; break ends the loop at the first matching hit, and
        // other colliders are passed over.
        foreach (RaycastHit2D ray in Physics2D.RaycastAll(transform.position, transform.right, 1))
        {
            if (ray.collider.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                // The splash appears slightly behind the tip, for example 100 × 0.02 × 0.04 = 0.08
                // units back at speed 100 and 0.02 seconds per frame, and is removed after 10
                // seconds.
                Destroy(Instantiate(Resources.Load("Spawnables/WebSplashHit"), transform.position - transform.right * speed * Time.deltaTime * 0.04f, Quaternion.identity), 10);

                if (ray.rigidbody)
                {
                    ray.rigidbody.AddForce(transform.right * 10, ForceMode2D.Impulse);

                }
                transform.up = ray.normal;
                transform.position = ray.point;
                // Parenting keeps the web on moving ground; only this script is destroyed, so the
                // object stays.
                transform.SetParent(ray.transform);
                GetComponent<SpriteRenderer>().sprite = groundSprite;
                GetComponent<SpriteRenderer>().flipX = Random.Range(0f, 1f) > 0.5f;
                Sound.Play(Resources.Load<AudioClip>("Sounds/webSplat"), transform.position);
                Destroy(this);
                break;
            }
            else if (ray.collider.TryGetComponent(out BodyScript body) && body.team != ignoreTeam)
            {
                Destroy(Instantiate(Resources.Load("Spawnables/WebSplashHit"), transform.position - transform.right * speed * Time.deltaTime * 0.04f, Quaternion.identity), 10);
                if (ray.rigidbody)
                {
                    ray.rigidbody.AddForce(transform.right * 10, ForceMode2D.Impulse);

                }
                // Each hit adds 2 to slowdown and takes 3 health, the same 3 shown by the damage
                // number.
                body.temporarySlowdown += 2f;
                body.health -= 3f;
                body.Damaged();
                GameManager.main.DamageNumber(transform.position, 3f, body);
                LimbScript closestLimb = body.GetClosestLimb(transform.position);
                transform.SetParent(closestLimb.transform);
                transform.localPosition = new Vector2(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
                transform.localScale = new Vector2(Random.Range(0.7f, 1.3f), Random.Range(0.7f, 1.3f));
                transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
                GetComponent<SpriteRenderer>().flipX = Random.Range(0f, 1f) > 0.5f;
                GetComponent<SpriteRenderer>().flipY = Random.Range(0f, 1f) > 0.5f;
                GetComponent<SpriteRenderer>().sortingLayerName = closestLimb.GetComponent<SpriteRenderer>().sortingLayerName;
                // Drawing one order above the limb keeps the web visible on top of it.
                GetComponent<SpriteRenderer>().sortingOrder = closestLimb.GetComponent<SpriteRenderer>().sortingOrder + 1;
                GetComponent<SpriteRenderer>().sprite = bodySprite;
                Sound.Play(Resources.Load<AudioClip>("Sounds/webSplat"), transform.position);
                // The stuck web is removed after 20 seconds, while destroying this script stops
                // flight and raycasts at once.
                Destroy(gameObject, 20);
                Destroy(this);
                break;
            }
            else if (ray.collider.TryGetComponent(out LimbScript limb) && limb.body.team != ignoreTeam)
            {
                Destroy(Instantiate(Resources.Load("Spawnables/WebSplashHit"), transform.position - transform.right * speed * Time.deltaTime * 0.04f, Quaternion.identity), 10);
                if (ray.rigidbody)
                {
                    ray.rigidbody.AddForce(transform.right * 10, ForceMode2D.Impulse);

                }
                limb.body.temporarySlowdown += 2f;
                limb.body.health -= 3f;
                limb.body.Damaged();
                GameManager.main.DamageNumber(transform.position, 3f, limb.body);
                // Unlike the body branch, this attaches to the limb that was hit rather than the
                // limb closest to the hit point.
                transform.SetParent(limb.transform);
                transform.localPosition = new Vector2(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
                transform.localScale = new Vector2(Random.Range(0.7f, 1.3f), Random.Range(0.7f, 1.3f));
                transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
                GetComponent<SpriteRenderer>().flipX = Random.Range(0f, 1f) > 0.5f;
                GetComponent<SpriteRenderer>().flipY = Random.Range(0f, 1f) > 0.5f;
                GetComponent<SpriteRenderer>().sortingLayerName = limb.GetComponent<SpriteRenderer>().sortingLayerName;
                GetComponent<SpriteRenderer>().sortingOrder = limb.GetComponent<SpriteRenderer>().sortingOrder + 1;
                GetComponent<SpriteRenderer>().sprite = bodySprite;
                Sound.Play(Resources.Load<AudioClip>("Sounds/webSplat"), transform.position);
                Destroy(gameObject, 20);
                Destroy(this);
                break;
            }
        }
    }
}
