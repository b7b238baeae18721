/*
 * Gives a body a spit attack. Each frame, while the body is conscious, player input (Left Control
 * or the left mouse button) calls Shoot. An AI that is fighting and sees the player calls it too.
 * Shoot fires at most once every 1.25 seconds.
 */
using UnityEngine;

public class VelvetScript : MonoBehaviour
{
    float cooldown;
    public GameObject spawnPrefab;
    BodyScript body;
    AIScript ai;

    void Start()
    {
        body = GetComponent<BodyScript>();
        ai = GetComponentInParent<AIScript>();
    }

    void Update()
    {
        // Counts down without limit; Shoot fires only once the value is below zero, so two callers
        // in one frame still fire once.
        cooldown -= Time.deltaTime;

        if (body.IsConsc())
        {
            //player input
            if (body.isPlayer)
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetMouseButton(0))
                {
                    Shoot();
                }
            }

            //ai input
            if (ai && ai.isFighting && ai.seesPlayer)
            {
                Shoot();
            }
        }
    }

    public void Shoot()
    {
        //shoot
        if (cooldown < 0)
        {
            cooldown = 1.25f;

            // The projectile and the splash both spawn 0.2 units below the head along its up axis
            // and face targetLookPos. The projectile ignores the shooter's team.
            GameObject spit = Instantiate(spawnPrefab, body.headTransform.position - body.headTransform.up * 0.2f, Quaternion.identity);
            spit.GetComponent<WebScript>().ignoreTeam = body.team;
            spit.transform.right = body.targetLookPos - (Vector2)body.headTransform.position;

            GetComponent<FacialExpression>().specialSpriteTime = 0.3f;

            Sound.Play(Resources.Load<AudioClip>("Sounds/spit"), body.headTransform.position, false, false, body.headTransform, 0.5f, 1f);

            GameObject g = Instantiate(Resources.Load<GameObject>("Spawnables/WebSplashSpit"), body.headTransform.position - body.headTransform.up * 0.2f, Quaternion.identity);
            Destroy(g, 10);
            g.transform.right = body.targetLookPos - (Vector2)body.headTransform.position;

            //recoil
            body.crouchAmount += 0.25f;
        }
    }
}
