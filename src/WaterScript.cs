/*
 * A water volume used with a BuoyancyEffector2D. Colliders crossing near the surface trigger
 * splash sounds, and entering colliders also spawn splash particles sized by their speed. Limbs
 * inside can take damage over time.
 */
using UnityEngine;
using static ResourceManager;

public class WaterScript : MonoBehaviour
{
    public GameObject SplashObject;
    public AudioClip SplashSound;
    /// <summary>
    /// Shared countdown that limits splash sounds, for entries and exits, to one per 0.4 seconds.
    /// The inspector value only delays the first sound.
    /// </summary>
    public float splashCooldown;

    public float damagePerSecond;

    BuoyancyEffector2D effector;

    private void Awake()
    {
        effector = GetComponent<BuoyancyEffector2D>();
    }

    private void Update()
    {
        splashCooldown -= Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision)
            //if its touching the fluid surface
            if (collision.transform.position.y > transform.position.y + effector.surfaceLevel - 1)
            {
                // A collider counts as at the surface when its position is higher than one unit
                // below the surface line. surfaceLevel is measured from this object's y.
                float splashSpeed = collision.attachedRigidbody.velocity.magnitude;

                if (splashCooldown <= 0f)
                {
                    Sound.Play(ResourceManager.main.SplashSound(ResourceManager.main.SpeedToWaterEnterType(splashSpeed)), collision.transform.position, false, true, null, 0.3f + splashSpeed * 0.1f, 1f);
                    splashCooldown = 0.4f;
                }

                GameObject go = Instantiate(SplashObject, collision.transform.position, Quaternion.identity);
                ParticleSystem spat = go.GetComponent<ParticleSystem>();

                var main = spat.main;
                // At speed 10, particles start at 3–8 units/s, live 1 second and burst 100 at
                // once. Particles spawn even while the sound is on cooldown.
                main.startSpeed = new ParticleSystem.MinMaxCurve(splashSpeed*0.3f, splashSpeed * 0.8f);
                main.startLifetime = splashSpeed * 0.1f;

                var emission = spat.emission;
                emission.SetBurst(0, new ParticleSystem.Burst() { time = 0, count = splashSpeed * 10, cycleCount = 1, probability = 1 });
                Destroy(go, 1.2f);
            }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (damagePerSecond > 0 && collision.TryGetComponent(out LimbScript limb))
        {
            // Damage is divided by limb count, so a body with every limb inside loses
            // damagePerSecond each second. fixedDeltaTime matches the physics-step rate of
            // trigger-stay calls.
            limb.body.health -= (damagePerSecond * Time.fixedDeltaTime) / limb.body.limbs.Count;

            limb.body.DoGrunt();
            limb.body.Damaged(false);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.position.y > transform.position.y + effector.surfaceLevel - 1)
        {
            float splashSpeed = collision.attachedRigidbody.velocity.magnitude;

            if (splashCooldown <= 0f)
            {
                Sound.Play(ResourceManager.main.SplashSound(ResourceManager.main.SpeedToWaterEnterType(splashSpeed)), collision.transform.position, false, true, null, 0.3f + splashSpeed * 0.1f, 1f);
                splashCooldown = 0.4f;
            }
        }
    }
}
