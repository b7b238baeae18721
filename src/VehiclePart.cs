/*
 * A single rigid piece of a VehicleBase. Each physics step it records whether its collider has any
 * contact. Hard collisions on parts that are not wheels become damage to the part, the vehicle,
 * the driver and whatever was struck, and the part breaks off when its own health runs out. Awake
 * caches the Rigidbody2D and collider, and the collision code uses the vehicle that Start finds.
 */
using UnityEngine;

public class VehiclePart : MonoBehaviour
{
    [HideInInspector]
    public VehicleBase vehicle;
    [HideInInspector]
    public Rigidbody2D rb;
    public float health = 300;

    public bool isWheel;

    /// <summary>
    /// Seconds until a collision may deal damage again. Update counts it down, and it goes negative
    /// while idle.
    /// </summary>
    float dmgcooldown;

    //whether the part is touching the ground
    public bool touchingGround;

    public bool doBodyDamage = true;

    Collider2D col;

    private void FixedUpdate()
    {
        // A one-slot buffer is enough, because only whether any contact exists matters.
        Collider2D[] cols = new Collider2D[1];
        touchingGround = col.GetContacts(cols) > 0;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
    }

    private void Start()
    {
        vehicle = GetComponentInParent<VehicleBase>();
    }

    private void Update()
    {
        dmgcooldown -= Time.deltaTime;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (isWheel || dmgcooldown > 0)
            return;

        // Set before the speed threshold is tested, so even a soft touch blocks damage for the
        // next 0.3 seconds.
        dmgcooldown = 0.3f;

        // Keeps only the part of the relative speed along the contact normal. For example, 10
        // units/s at 60° to the normal gives 10 × 0.5 = 5, which is below the damage threshold of
        // 6.
        float impactVelocity = Mathf.Abs(col.relativeVelocity.magnitude * Mathf.Abs(Vector3.Dot(col.relativeVelocity.normalized, col.GetContact(0).normal)));

        if (impactVelocity > 6)
        {
            if (!isWheel && col.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                GameObject spark = Instantiate(Resources.Load<GameObject>("Spawnables/SparkBig"), col.GetContact(0).point, Quaternion.identity);
                Destroy(spark, 3);
            }

            // Damage lowers the part's health and, while it holds or for the main part, the vehicle's.
            Damage(impactVelocity * vehicle.impactDamageMult);

            //small hit to driver
            if (!isWheel && vehicle.occupant && impactVelocity > 20)
            {
                // Above an impact of 20, the driver loses 0.4 health and 0.5 stamina per unit of
                // impact speed.
                vehicle.occupant.health -= impactVelocity * 0.4f;
                vehicle.occupant.stamina -= impactVelocity * 0.5f;
            }

            Sound.Play(vehicle.crashSound, transform.position, false, true, null, impactVelocity * 0.04f, 1f);

            //send driver flying
            if (!isWheel && impactVelocity > 28 && vehicle.occupant)
            {
                // Above 28, the main part's up direction times 10 is added to the driver's
                // lastMoveDir. The driver is then put into half control and taken out of the
                // vehicle.
                vehicle.occupant.lastMoveDir += (Vector2)vehicle.mainPart.transform.up * 10;

                vehicle.occupant.EnterHalfControl();
                vehicle.occupant.ExitVehicle();
            }

            if (!isWheel && vehicle.occupant)
            {
                vehicle.occupant.Damaged(false);
            }

            //damage other stuff
            col.gameObject.SendMessage("Damage", impactVelocity, SendMessageOptions.DontRequireReceiver);

            // Other bodies are hurt only while this part is alive and moving faster than 6
            // units/s. An impact of 12 costs 30 health and 36 stamina and adds 1.2 slowdown.
            if (doBodyDamage && health > 0 && rb.velocity.magnitude > 6)
            {
                // A whole body is skipped if it is the driver. A struck limb damages its body
                // without that check and without forcing half control.
                if (col.gameObject.TryGetComponent(out BodyScript body))
                {
                    //small damage to entity the vehicle hits
                    if ((!vehicle.occupant || (vehicle.occupant && vehicle.occupant != body)) && impactVelocity > 6)
                    {
                        body.shockTime += 3;

                        if (body.controlState == BodyScript.RagdollState.FullControl)
                            body.EnterHalfControl();

                        body.health -= impactVelocity * 2.5f;
                        body.stamina -= impactVelocity * 3;
                        body.temporarySlowdown += impactVelocity * 0.1f;

                        GameManager.main.DamageNumber(transform.position, impactVelocity * 2.5f, body);
                    }
                    
                }
                else if (col.gameObject.TryGetComponent(out LimbScript limb))
                {
                    if (impactVelocity > 6)
                    {
                        limb.body.shockTime += 3;

                        limb.body.health -= impactVelocity * 2.5f;
                        limb.body.stamina -= impactVelocity * 3;
                        limb.body.temporarySlowdown += impactVelocity * 0.1f;

                        GameManager.main.DamageNumber(transform.position, impactVelocity * 2.5f, limb.body);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every loss of part health goes through here, including the 9999 hits from the vehicle's
    /// explosion.
    /// </summary>
    public void Damage(float dmg)
    {
        health -= dmg;

        //damage the whole vehicle
        if (health > 0 || this == vehicle.mainPart)
            vehicle.health -= dmg;

        //remove the joint if dead
        if (health <= 0 && GetComponent<Joint2D>())
        {
            // Removing the joint frees the part from the vehicle.
            Destroy(GetComponent<Joint2D>());
        }
    }
}
