/*
 * Drives a multi-part 2D vehicle. EnterVehicle seats a conscious body on the main part with a
 * spring joint, and FixedUpdate turns that driver's movement state into wheel and chassis torque
 * and into braking. LateUpdate shapes the engine sound and damage smoke from wheel speed and
 * health. Health is shared with VehiclePart, whose collisions lower it; at zero the driver is
 * thrown out, and below -100 the vehicle explodes once. EnterVehicle uses the parts list that
 * Start fills, to keep the seated body from colliding with the parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleBase : MonoBehaviour
{
    public string vehicleName = "Go-Kart";

    //the main center bit, and wheels
    public VehiclePart mainPart;
    /// <summary>
    /// Filled in Start with every VehiclePart under this object, which includes mainPart and the
    /// wheels when they are children of it.
    /// </summary>
    [HideInInspector]
    public List<VehiclePart> parts = new List<VehiclePart>();
    public VehiclePart[] wheels;
    /// <summary>
    /// wheelAccel is the torque a wheel gets each physics step below wheelHighSpeedTresh, and
    /// wheelHighSpeedAccel is the torque above it. maxSpeed caps the wheel's angular speed, and
    /// damage scales all of them down.
    /// </summary>
    public float wheelAccel;
    public float wheelHighSpeedAccel;
    public float wheelHighSpeedTresh;
    public float maxSpeed;
    public float upPush = 1;

    //driver
    [HideInInspector]
    public BodyScript occupant;
    [HideInInspector]
    public FixedJoint2D occupJoint;

    //sounds
    public AudioSource engineSound;
    public AudioSource brakeSound;
    public Transform seatPos;
    public Transform enginePos;
    /// <summary>
    /// Pitch approaches engineIdlePitch plus the average wheel angular speed times
    /// enginePitchPerWheelSpeed. Volume approaches engineVolActive while gas is held and
    /// engineVolIdle otherwise.
    /// </summary>
    public float engineIdlePitch;
    public float enginePitchPerWheelSpeed;
    public float engineVolActive;
    public float engineVolIdle;
    /// <summary>
    /// Written in FixedUpdate only while a driver can drive, and read in LateUpdate for engine
    /// volume.
    /// </summary>
    bool gasPressed;

    //misc damage
    public float health = 500;
    [HideInInspector]
    public float maxHealth;
    public float impactDamageMult;
    public AudioClip crashSound;
    public AudioClip explodeSound;

    public ParticleSystem miniSmoke;
    public ParticleSystem bigSmoke;
    public ParticleSystem fireSmoke;

    /// <summary>
    /// Stops the explosion from repeating on later frames while health stays below -100.
    /// </summary>
    bool exploded = false;
    public GameObject objOnExplode;

    /// <summary>
    /// Set once the driver is in water, and nothing in this class clears it. While it is set, the
    /// engine gives no torque and no sound.
    /// </summary>
    [HideInInspector]
    public bool engineDisabled;

    public void EnterVehicle(BodyScript body)
    {
        if (!body.IsConsc())
            return;

        // Refuses entry when a driver is already seated, when the main part moves at 8 units per
        // second or faster, when the body is 2.2 units or more from the main part, or when the
        // body is climbing.
        if (occupant || mainPart.rb.velocity.magnitude >= 8 || Vector2.Distance(mainPart.transform.position, body.transform.position) >= 2.2f || body.isClimbing)
            return;

        occupant = body;

        // The body is snapped to the seat and turned to the chassis rotation before the joint is
        // made, so the joint starts with no offset to pull out.
        body.transform.position = seatPos.position;
        body.rb.freezeRotation = false;
        body.transform.rotation = mainPart.transform.rotation;
        body.rb.rotation = mainPart.rb.rotation;

        if (body.unarmed)
            body.ArmsAnimator.Play("UnarmedClimb");

        //attach entity
        occupJoint = body.gameObject.AddComponent<FixedJoint2D>();
        occupJoint.connectedBody = mainPart.rb;

        // With auto-configure off, the anchor stays at the body's origin and the connected anchor
        // is the seat in the main part's local space. This holds the body at the seat as the
        // chassis moves and turns.
        occupJoint.autoConfigureConnectedAnchor = false;
        occupJoint.anchor = Vector2.zero;
        occupJoint.connectedAnchor = mainPart.transform.InverseTransformPoint(seatPos.transform.position);

        // Frequency and damping make the fixed joint springy rather than rigid.
        occupJoint.frequency = 10;
        occupJoint.dampingRatio = 0.5f;

        //set dir
        if (!body.isRight)
            body.SwitchDir(true);

        body.inVehicle = true;
        body.BodyAnimator.SetBool("inVehicle", true);
        body.BodyAnimator.Play("PlayerSit");

        body.curVehicle = this;

        //disable tail hitbox if has tail
        if (body.tails.Length > 0)
            foreach (Transform go in body.tails[0].GetComponentsInChildren<Transform>())
            {
                // GetComponentsInChildren also returns the tail root itself, so its collider is
                // disabled too.
                if (go.GetComponent<Collider2D>())
                    go.GetComponent<Collider2D>().enabled = false;
            }

        //ignore collisions with body
        foreach (var item in parts)
        {
            // Without this, the seated body would collide with the chassis and wheels it is
            // jointed to.
            Physics2D.IgnoreCollision(item.GetComponent<Collider2D>(), body.coll, true);
        }
    }

    private void Start()
    {
        parts.AddRange(GetComponentsInChildren<VehiclePart>());
        maxHealth = health;


        //make all parts ignore collisions with others, for some reason they just fly away otherwise
        foreach (var item1 in parts)
        {
            // Visits every ordered pair of distinct parts, so n parts make n×(n−1) calls; a part
            // is never paired with itself.
            foreach (var item2 in parts)
            {
                if (item1 != item2)
                    Physics2D.IgnoreCollision(item1.GetComponent<Collider2D>(), item2.GetComponent<Collider2D>(), true);
            }
        }
    }

    private void LateUpdate()
    {
        //wheel speed shinenanigas
        float avgWheelSpeed = 0;

        // Averages absolute angular speed, so wheels spinning either way raise the pitch. For
        // example, wheels at 600 and -400 deg/s give 500.
        foreach (var item in wheels)
        {
            avgWheelSpeed += Mathf.Abs(item.rb.angularVelocity);
        }
        avgWheelSpeed /= wheels.Length;

        // A lerp factor of 10·deltaTime closes about 0.17 of the gap per frame at 60 fps.
        engineSound.pitch = Mathf.Lerp(engineSound.pitch, engineIdlePitch + avgWheelSpeed * enginePitchPerWheelSpeed, 10 * Time.deltaTime);

        if (gasPressed)
        {
            engineSound.volume = Mathf.Lerp(engineSound.volume, engineVolActive, 7.5f * Time.deltaTime);
        }
        else
        {
            engineSound.volume = Mathf.Lerp(engineSound.volume, engineVolIdle, 7.5f * Time.deltaTime);
        }

        // Runs after the lerp and overrides it, so a wrecked or disabled engine goes silent at
        // once.
        if (health <= 0 || engineDisabled)
            engineSound.volume = 0;

        //stinky smoke shit

        if (health / maxHealth < 0.6f && health / maxHealth >= 0.3f)
        {
            // With maxHealth 500: health 200 (0.4) plays mini smoke, health 100 (0.2) swaps it for
            // big smoke, and health 50 (0.1) adds fire as well.
            if (!miniSmoke.isPlaying)
                miniSmoke.Play();
        }
        else if (health / maxHealth < 0.3f && health / maxHealth >= 0.15f)
        {
            if (miniSmoke.isPlaying)
                miniSmoke.Stop();

            if (!bigSmoke.isPlaying)
                bigSmoke.Play();
        }
        else if (health / maxHealth < 0.15f)
        {
            if (miniSmoke.isPlaying)
                miniSmoke.Stop();

            if (!bigSmoke.isPlaying)
                bigSmoke.Play();

            if (!fireSmoke.isPlaying)
                fireSmoke.Play();
        }

        //explode at low hp
        if (health < -100 && !exploded)
        {
            // Between 0 and -100 the vehicle stays a wreck; past -100 each part takes 9999 damage
            // and is tinted dark grey. The damage also destroys the Joint2D on any part that has
            // one.
            foreach (var item in parts)
            {
                item.Damage(9999);

                //fucking nasty
                item.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.25f, 0.25f, 1);
            }

            exploded = true;

            // The explosion comes from the main part, and the spawned objOnExplode is removed
            // after 60 seconds.
            ExplosionHandler.CreateExplosion(mainPart.gameObject, mainPart.transform.position, 5, 30, 50, 25, explodeSound);
            GameObject vehExplode = Instantiate(objOnExplode, mainPart.transform.position, Quaternion.identity);
            Destroy(vehExplode, 60);
            
        }
    }

    private void FixedUpdate()
    {
        bool brakePressed = false;
        bool groundTouched = false;

        foreach (var item in wheels)
        {
            // Each physics step a wheel keeps 99% of its spin while coasting or driving, and 10%
            // while braking. For example, 1000 deg/s becomes 990 or 100.
            float angularDragMult = 0.99f;

            // Brakes when there is no driver, when the driver's upVector is below -0.1, or when
            // the driver steers against horizontal motion faster than 0.5 units per second. The
            // test does not depend on the wheel, so it gives the same answer for every wheel.
            if (!occupant || (occupant && (occupant.upVector < -0.1f ||
                                           (occupant.CurrentState == BodyScript.EntityState.MoveLeft && mainPart.rb.velocity.x > 0.5f) ||
                                           (occupant.CurrentState == BodyScript.EntityState.MoveRight && mainPart.rb.velocity.x < -0.5f))))
            {
                angularDragMult = 0.1f;
                brakePressed = true;
            }

            item.rb.angularVelocity *= angularDragMult;

            // touchingGround counts contact with any collider, not only the ground.
            if (item.touchingGround)
            {
                groundTouched = true;
            }
        }

        if (occupant && health > 0 && !engineDisabled)
        {
            float damageMult = 1;

            float pushMult = 1;
            // Doubles the chassis air torque while no wheel touches anything.
            if (!groundTouched)
                pushMult = 2;

            // Below 30% health, power drops to 0.7; below 15%, it drops to 0.35. This scales both
            // torque and speed caps, so a maxSpeed of 1000 becomes 350.
            if (health / maxHealth < 0.3f)
                damageMult *= 0.7f;
            if (health / maxHealth < 0.15f)
                damageMult *= 0.5f;

            if (occupant.CurrentState == BodyScript.EntityState.MoveRight)
            {
                foreach (var item in wheels)
                {
                    // Driving right spins each live wheel with negative torque and gives the
                    // chassis the opposite torque as a reaction. Spin is capped at -maxSpeed, and
                    // the high-speed torque takes over past -wheelHighSpeedTresh.
                    if (item.health > 0 && item.rb.angularVelocity > -maxSpeed * damageMult)
                    {
                        if (item.rb.angularVelocity > -wheelHighSpeedTresh * damageMult)
                        {
                            item.rb.AddTorque(-wheelAccel * damageMult);
                            mainPart.rb.AddTorque(wheelAccel * damageMult);
                        }
                        else
                        {
                            item.rb.AddTorque(-wheelHighSpeedAccel * damageMult);
                            mainPart.rb.AddTorque(wheelHighSpeedAccel * damageMult);
                        }
                    }

                    //AIR MOVEMENT
                    if (!groundTouched)
                    {
                        // Applied once per wheel, so with no ground contact the driver can rotate
                        // the chassis in the air.
                        mainPart.rb.AddTorque(wheelAccel * damageMult * pushMult);
                    }
                }

                gasPressed = true;
            }
            else if (occupant.CurrentState == BodyScript.EntityState.MoveLeft)
            {
                foreach (var item in wheels)
                {
                    // Driving left uses only wheelAccel and stops adding torque once spin reaches
                    // wheelHighSpeedTresh; maxSpeed and wheelHighSpeedAccel are not used on this
                    // side.
                    if (item.health > 0 && item.rb.angularVelocity < wheelHighSpeedTresh * damageMult)
                    {
                        item.rb.AddTorque(wheelAccel * damageMult);
                        mainPart.rb.AddTorque(-wheelAccel * damageMult);
                    }

                    //AIR MOVEMENT
                    if (!groundTouched)
                    {
                        mainPart.rb.AddTorque(-wheelAccel * damageMult * pushMult);
                    }

                }

                gasPressed = true;
            }
            else
            {
                gasPressed = false;
            }

        }

        if (occupant)
        {
            if (occupant.isInWater)
                engineDisabled = true;

            // Throws the driver out if they are no longer in full control or the vehicle is destroyed.
            if (occupant.controlState != BodyScript.RagdollState.FullControl || health <= 0)
            {
                occupant.ExitVehicle();
            }
        }

        //nasty hack for brake sound
        if (brakePressed && groundTouched && mainPart.rb.velocity.magnitude > 0.5f)
        {
            // Brake squeal scales with chassis speed. At 10 units/s, volume heads toward 0.5 and
            // pitch becomes 1.05.
            brakeSound.volume = Mathf.Lerp(brakeSound.volume, (mainPart.rb.velocity.magnitude) * 0.05f, 10 * Time.fixedDeltaTime);
            brakeSound.pitch = 0.95f + mainPart.rb.velocity.magnitude * 0.01f;
        }
        else
            brakeSound.volume = Mathf.Lerp(brakeSound.volume, 0, 10 * Time.fixedDeltaTime);
    }

}
