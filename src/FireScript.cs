/*
 * A burning fire that spends a random amount of fuel and plays a looped 3D crackle. Every 0.3
 * seconds it hits every collider within 1 unit with a Damage message, and burns bodies found
 * through their own collider or through a limb. Bodies low on stamina go into shock. If canIgnite
 * is set, smaller child fires that cannot spread are attached to the hit limb. Touching Water
 * drains the fuel so the fire goes out.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireScript : MonoBehaviour
{
    [HideInInspector] public float fuel;
    private AudioSource fireLoopSource;
    void Awake()
    {
        // At a fuel consumption multiplier of 1, this lasts 3 to 37 seconds. Child fires spend it
        // 6 to 20 times faster.
        fuel = Random.Range(3f,37f);
        fireLoopSource = gameObject.AddComponent<AudioSource>();
        fireLoopSource.loop = true;
        fireLoopSource.clip = Resources.Load<AudioClip>("Sounds/fireLoop");
        fireLoopSource.volume = 0.5f;
        // ResourceManager.main must already exist when a fire is created.
        fireLoopSource.outputAudioMixerGroup = ResourceManager.main.mixer;
        fireLoopSource.spatialBlend = 1f;
        fireLoopSource.Play();
    }

    // Update is called once per frame
    void Update()
    {
        fuel -= Time.deltaTime*fuelConsMult;
        if(fuel < 0 ){
           // The script is removed at the end of this frame so damage stops, but the object
           // lingers one second so the particles can fade.
           Destroy(this);
           GetComponent<ParticleSystem>().Stop();
           fireLoopSource.Stop();
           Destroy(gameObject, 1);
        }

        updateTime -= Time.deltaTime;


        // Damage is applied in ticks, and each tick's amount scales with the tick length. With
        // healthRegen 1 and damageMult 1, health drops by 0.3 × 4.5 = 1.35 per tick, or 4.5 per
        // second.
        if(updateTime < 0){
            updateTime = origUpdateTime;

            Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(transform.position, 1f);

            List<BodyScript> damagedBodies = new List<BodyScript>();
            foreach(Collider2D coll in nearbyColliders){
                if(coll.gameObject.CompareTag("Water")){
                    // The fuel check for this frame has already run, so the fire still deals this
                    // tick's damage and goes out on the next Update.
                    fuel = -1;
                }

                // Every collider in range gets this, including body and limb colliders that are
                // also burned below. At damageMult 1 the amount is 0.3 × 4 × 1 = 1.2.
                coll.gameObject.SendMessage("Damage", origUpdateTime*4*damageMult, SendMessageOptions.DontRequireReceiver);

                BodyScript bodyScript;
                // Hits on a body's own collider are not added to damagedBodies, so in the same
                // tick that body can also take one more hit through a limb.
                if(coll.TryGetComponent(out bodyScript) && !bodyScript.isRobot && !bodyScript.fireImmune && bodyScript.fireImmunityTime < 0){
                        bodyScript.health -= origUpdateTime*(bodyScript.healthRegen+3.5f)*damageMult;
                        bodyScript.stamina -= origUpdateTime*(bodyScript.healthRegen+5f)*damageMult;
                        bodyScript.burnIntensity += 0.004f;
                        bodyScript.Damaged();

                        // Shock and half control start only from full control, once stamina drops
                        // below half of maxHealth.
                        if(bodyScript.controlState == BodyScript.RagdollState.FullControl){
                            if(bodyScript.stamina < bodyScript.maxHealth*0.5f){
                                bodyScript.shockTime = 1f;
                                bodyScript.EnterHalfControl();
                            }
                        }

                        if(canIgnite){
                            LimbScript limb = bodyScript.GetClosestLimb(transform.position);

                            GameObject newFire = Instantiate(Resources.Load<GameObject>("Spawnables/FireParticle"), limb.transform.position, Quaternion.identity);
                            newFire.transform.SetParent(limb.transform);
                            // Child fires cannot ignite further, so burning does not chain. They
                            // also deal a tenth of the damage.
                            newFire.GetComponent<FireScript>().canIgnite = false;
                            newFire.GetComponent<FireScript>().damageMult = 0.1f;
                            newFire.GetComponent<FireScript>().fuelConsMult = Random.Range(20f,6f);
                        }

                        bodyScript.DoGrunt();
                }else{
                    LimbScript limbScript;
                    if(coll.TryGetComponent(out limbScript)){
                        // damagedBodies limits limb hits to one per body per tick, even when the
                        // fire touches several limbs. This also limits spawning to one child fire
                        // per body.
                        if(!limbScript.body.isRobot && !damagedBodies.Contains(limbScript.body) && !limbScript.body.fireImmune && limbScript.body.fireImmunityTime < 0){
                            damagedBodies.Add(limbScript.body);
                            limbScript.body.health -= origUpdateTime*(limbScript.body.healthRegen+3.5f)*damageMult;
                            limbScript.body.stamina -= origUpdateTime*(limbScript.body.healthRegen+5f)*damageMult;
                            limbScript.body.burnIntensity += 0.004f;
                            limbScript.body.Damaged();

                            // On this limb path, shock is applied only by fires that can ignite,
                            // and half control is never entered.
                            if(canIgnite){
                                if(limbScript.body.isAlive){
                                    if(limbScript.body.stamina < limbScript.body.maxHealth*0.5f){
                                        limbScript.body.shockTime = 1f;
                                    }
                                }

                                GameObject newFire = Instantiate(Resources.Load<GameObject>("Spawnables/FireParticle"), limbScript.transform.position, Quaternion.identity);
                                newFire.transform.SetParent(limbScript.transform);
                                newFire.GetComponent<FireScript>().canIgnite = false;
                                newFire.GetComponent<FireScript>().damageMult = 0.1f;
                                newFire.GetComponent<FireScript>().fuelConsMult = Random.Range(20f,6f);
                            }
                            
                            limbScript.body.DoGrunt();
                        }
                    }
                }
            }
        }
    }
    public bool canIgnite = true;

    
    /// <summary>
    /// updateTime starts at the tick length, so the first damage tick happens 0.3 seconds after the
    /// fire appears.
    /// </summary>
    private float updateTime = 0.3f;
    private float origUpdateTime = 0.3f;

    public float damageMult = 1f;
    public float fuelConsMult = 1f;
}
