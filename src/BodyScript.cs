/*
 * Holds a character's state, which other scripts write and this one acts on. An AIScript or the
 * player sets CurrentState and targetLookPos; Update regenerates health and stamina, returns the
 * body from half control, turns it toward the look target and rotates the arms to aim, and
 * FixedUpdate reads ground and water contacts, drains or restores oxygen, and pushes the body to
 * run. Damage lowers health from outside and then calls Damaged, which either kills the body or,
 * when stamina is spent, drops it into half control; Death credits kills through MissionManager
 * and ScreenFXManager. The weapons list and weaponAmmos share slot indexes, and ChangeWeapon loads
 * a slot into the body's single WeaponScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A character's root: health, stamina and oxygen, the control state (standing, knocked about,
/// limp), movement and aiming, and the three weapon slots. Limbs are children with LimbScript; an
/// AIScript, if any, sits on the parent.
/// </summary>
public class BodyScript : MonoBehaviour
{
    public enum RagdollState { FullControl, HalfControl, NoControl }
    public enum EntityState { Idle, MoveLeft, MoveRight }

    public Rigidbody2D rb;
    public Collider2D coll;
    public List<LimbScript> limbs = new List<LimbScript>();
    public Transform headTransform;
    public Transform mainTorso;
    public Transform Arms;
    public Animator ArmsAnimator;
    public Animator BodyAnimator;
    public GameObject[] tails = new GameObject[0];
    public GameObject furPrefab;
    public AudioClip headshotSound;

    /// <summary>
    /// Compared with the player's team to decide whether a death counts as a kill and whether an AI
    /// turns hostile.
    /// </summary>
    public string team = "";
    public bool isPlayer;
    public bool isRobot;
    public bool fireImmune;
    public bool fullHealthOnSwap;
    public Color bloodColor = new Color(0.55f, 0, 0, 1);
    public int goreId;

    public float health = 100;
    public float maxHealth = 100;
    public float healthRegen = 1;
    // Below this the body cannot get up again.
    public float dyingStateTreshold = 20;
    /// <summary>
    /// Regenerates toward maxHealth, not toward 100.
    /// </summary>
    public float stamina = 100;
    public float oxygen = 100;
    public float forcedOxyLoss;
    public bool isAlive = true;
    public bool deHeaded;
    public bool noLegs;

    public RagdollState controlState = RagdollState.FullControl;
    public EntityState CurrentState = EntityState.Idle;
    public float shockTime;
    public Vector2 lastMoveDir;
    /// <summary>
    /// Below -0.1 the body crouches.
    /// </summary>
    public float upVector;
    public Vector2 targetLookPos;
    public bool isRight = true;
    public float runForce = 50;
    public float maxSpeed = 7;
    /// <summary>
    /// Divides the speed cap: 1 halves it.
    /// </summary>
    public float temporarySlowdown;
    public float crouchAmount;
    public float currentRecoil;
    public float aimSpeedMult = 1;
    public float reloadSpeedMult = 1;
    public float fireImmunityTime;
    public float burnIntensity;

    public bool isInWater;
    public bool onScreen;
    public bool grounded;
    public bool isClimbing;
    public bool inVehicle;
    public VehicleBase curVehicle;

    /// <summary>
    /// Three slots, indexed by WeaponPreset.slot.
    /// </summary>
    public List<WeaponPreset> weapons = new List<WeaponPreset> { null, null, null };
    /// <summary>
    /// Magazine counts per slot, parallel to weapons; ChangeWeapon loads the slot's count into the
    /// weapon.
    /// </summary>
    public int[] weaponAmmos = new int[3];
    // Reserve rounds per ammo type: mini, normal, heavy, energy, explosive.
    public int[] ammoAmount = { 60, 90, 30, 60, 6 };
    public int currentWeapon;
    public WeaponScript weapon;
    public bool unarmed;
    public UnityEvent OnWeaponChanged = new UnityEvent();
    public UnityEvent OnAmmoChanged = new UnityEvent();

    public bool isCrouching => crouchAmount > 0.5f;

    float nextGrunt;
    /// <summary>
    /// Only the first 16 contacts of a step are read.
    /// </summary>
    readonly Collider2D[] contacts = new Collider2D[16];

    void Awake()
    {
        if (!rb)
            rb = GetComponent<Rigidbody2D>();
        if (!coll)
            coll = GetComponent<Collider2D>();
        // A list filled by hand is kept; otherwise every LimbScript below the body is taken.
        if (limbs.Count == 0)
            limbs.AddRange(GetComponentsInChildren<LimbScript>());
        foreach (LimbScript limb in limbs)
        {
            limb.body = this;
            // The first critical limb becomes the head.
            if (!headTransform && limb.isCritical)
                headTransform = limb.transform;
        }
        if (!mainTorso)
            mainTorso = transform;
        if (!weapon)
            weapon = GetComponentInChildren<WeaponScript>(true);
        // Looks straight ahead until something gives it a target.
        targetLookPos = (Vector2)transform.position + new Vector2(isRight ? 5 : -5, 0);
        // The player's HUD follows whichever body is the player's at the time.
        OnWeaponChanged.AddListener(() => { if (isPlayer && PlayerScript.player) PlayerScript.player.BodyWeaponChanged(); });
        OnAmmoChanged.AddListener(() => { if (isPlayer && PlayerScript.player) PlayerScript.player.BodyAmmoChanged(); });
    }

    void Start()
    {
        // The held weapon starts with a full magazine, as WeaponScript.Start gives it.
        if (unarmed || !weapons[currentWeapon])
        {
            ChangeToUnarmed();
        }
        else
        {
            // Puts the selected weapon in the hand, or shows the body unarmed when no weapon is
            // set for that slot.
            weaponAmmos[currentWeapon] = weapons[currentWeapon].magSize;
            ChangeWeapon(currentWeapon);
        }
    }

    /// <summary>
    /// HalfControl still counts as conscious; only CanMove needs full control.
    /// </summary>
    public bool IsConsc()
    {
        return isAlive && controlState != RagdollState.NoControl;
    }

    public bool CanMove()
    {
        return isAlive && controlState == RagdollState.FullControl;
    }

    /// <summary>
    /// Callers lower health first. At 0 or below the body dies; otherwise it is knocked into half
    /// control only from full control with no stamina left.
    /// </summary>
    public void Damaged(bool crit = false)
    {
        if (!isAlive)
            return;
        if (health <= 0)
        {
            Death();
        }
        else if (controlState == RagdollState.FullControl && stamina <= 0)
        {
            EnterHalfControl();
        }
    }

    /// <summary>
    /// A second call does nothing. A player's death returns before kill credit; an enemy's counts
    /// only when a player exists with another team.
    /// </summary>
    public void Death()
    {
        if (!isAlive)
            return;
        isAlive = false;
        CurrentState = EntityState.Idle;
        EnterNoControl();
        if (isPlayer)
        {
            if (ScreenFXManager.main)
                ScreenFXManager.main.PlayerDeath();
            return;
        }
        if (PlayerScript.player && team != PlayerScript.player.bodyScript.team)
        {
            if (MissionManager.main)
                MissionManager.main.EnemyKilled();
            if (ScreenFXManager.main)
                ScreenFXManager.main.OnKill(onScreen);
        }
    }

    public void EnterHalfControl()
    {
        if (!isAlive)
            return;
        controlState = RagdollState.HalfControl;
        // At least a second of shock; callers that want another time set it after this call.
        shockTime = Mathf.Max(shockTime, 1);
        rb.freezeRotation = false;
        // Gives back the velocity of the last full-control physics step, so the body keeps its
        // momentum as it falls.
        rb.velocity = lastMoveDir;
    }

    /// <summary>
    /// Update only recovers from HalfControl, so this state is not left from within this class.
    /// </summary>
    public void EnterNoControl()
    {
        controlState = RagdollState.NoControl;
        rb.freezeRotation = false;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        // Health set to zero or less without a hit (a lethal dismemberment) still kills.
        if (health <= 0)
            Damaged();
        if (isAlive)
        {
            // Health comes back at 1 a second and stamina at 20 a second, both capped at
            // maxHealth.
            if (health < maxHealth)
                health = Mathf.Min(maxHealth, health + healthRegen * dt);
            if (stamina < maxHealth)
                stamina = Mathf.Min(maxHealth, stamina + 20 * dt);
        }
        shockTime = Mathf.Max(0, shockTime - dt);
        // Left to go below zero: FireScript only burns bodies whose immunity is negative.
        fireImmunityTime -= dt;
        // The slowdown wears off at 1 a second, crouching takes half a second to fill, and burning
        // fades by 0.02 a second.
        temporarySlowdown = Mathf.MoveTowards(temporarySlowdown, 0, dt);
        crouchAmount = Mathf.MoveTowards(crouchAmount, CanMove() && !inVehicle && upVector < -0.1f ? 1 : 0, dt * 2);
        burnIntensity = Mathf.MoveTowards(burnIntensity, 0, dt * 0.02f);
        if (weapon && weapon.stats)
            currentRecoil = Mathf.Lerp(currentRecoil, 0, weapon.stats.recoilRevovery * dt);

        // A body at 15 health stays in half control until regeneration lifts it above the
        // threshold of 20, about 5 s later.
        if (controlState == RagdollState.HalfControl && isAlive && shockTime <= 0 && stamina > 0 && health > dyingStateTreshold)
        {
            controlState = RagdollState.FullControl;
            rb.freezeRotation = true;
            rb.angularVelocity = 0;
            rb.rotation = 0;
        }

        Camera cam = Camera.main;
        if (cam)
        {
            Vector3 view = cam.WorldToViewportPoint(transform.position);
            // onScreen is passed to ScreenFXManager.OnKill on death.
            onScreen = view.x >= 0 && view.x <= 1 && view.y >= 0 && view.y <= 1;
        }

        // Turns only when able to move, and not for targets within 0.1 units of its own x.
        if (CanMove() && !inVehicle && Mathf.Abs(targetLookPos.x - transform.position.x) > 0.1f && (targetLookPos.x > transform.position.x) != isRight)
            SwitchDir(!isRight);

        if (IsConsc() && !unarmed && Arms && weapon && weapon.stats)
        {
            // Turns the arms so the weapon's firing direction (right, mirrored when facing left)
            // eases toward the target, lifted by the recoil.
            Vector2 want = targetLookPos - (Vector2)Arms.position;
            Vector2 now = weapon.transform.right * (isRight ? 1 : -1);
            float angle = Mathf.Atan2(want.y, want.x) * Mathf.Rad2Deg + (isRight ? currentRecoil : -currentRecoil);
            float delta = Mathf.DeltaAngle(Mathf.Atan2(now.y, now.x) * Mathf.Rad2Deg, angle);
            // The arms turn by a fraction of the remaining angle: aimSpeed 10 at 1/60 s turns them
            // a sixth of the way each frame; a product of 1 or more snaps them.
            Arms.rotation = Quaternion.Euler(0, 0, delta * Mathf.Clamp01(weapon.stats.aimSpeed * aimSpeedMult * dt)) * Arms.rotation;
        }

        if (BodyAnimator)
        {
            BodyAnimator.SetFloat("speed", Mathf.Abs(rb.velocity.x));
            BodyAnimator.SetFloat("air", rb.velocity.y);
        }
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        // Contacts are those of the last physics step.
        RaycastHit2D below = Physics2D.Raycast(transform.position, Vector2.down, 100, LayerMask.GetMask("Ground"));
        grounded = false;
        isInWater = false;
        int n = coll.GetContacts(contacts);
        for (int i = 0; i < n; i++)
        {
            if (contacts[i].CompareTag("Water"))
                isInWater = true;
            if (below && contacts[i] == below.collider)
                grounded = true;
        }

        if (isAlive)
        {
            // OxygenlessArea sets forcedOxyLoss on every physics step the body stays inside.
            if (forcedOxyLoss > 0)
                oxygen -= forcedOxyLoss * dt;
            else if (isInWater)
                oxygen -= 8 * dt;
            else if (oxygen < 100)
                oxygen = Mathf.Min(100, oxygen + 25 * dt);
            // Cleared each step, so the loss stops as soon as nothing sets it again.
            forcedOxyLoss = 0;
            if (oxygen <= 0)
            {
                oxygen = 0;
                // With no oxygen left the body loses 10 health a second.
                health -= 10 * dt;
                Damaged();
            }
        }

        if (controlState != RagdollState.FullControl)
            return;
        // Recorded only in full control, for EnterHalfControl to use.
        lastMoveDir = rb.velocity;
        if (noLegs || inVehicle)
            return;
        float dir = CurrentState == EntityState.MoveRight ? 1 : CurrentState == EntityState.MoveLeft ? -1 : 0;
        // With maxSpeed 7 and a slowdown of 1 the cap is 3.5. Force is added only while the speed
        // in the walking direction is below the cap; standing still damps the x speed each step
        // instead.
        float cap = maxSpeed / (1 + temporarySlowdown);
        if (dir == 0)
            rb.velocity = new Vector2(Mathf.Lerp(rb.velocity.x, 0, 10 * dt), rb.velocity.y);
        else if (rb.velocity.x * dir < cap)
            rb.AddForce(new Vector2(dir * runForce, 0));
    }

    public void ChangeWeapon(int slot)
    {
        // An empty slot leaves everything as it is. The body has to hold a WeaponScript and an
        // ArmsAnimator.
        if (!weapons[slot])
            return;
        // A reload in progress is cancelled before the stats change under it.
        weapon.CancelReload();
        currentWeapon = slot;
        unarmed = false;
        weapon.stats = weapons[slot];
        weapon.ammo = weaponAmmos[slot];
        SpriteRenderer sprite = weapon.GetComponent<SpriteRenderer>();
        sprite.enabled = true;
        sprite.sprite = weapon.stats.sprite;
        ArmsAnimator.Play(weapon.stats.IdleAnim.name);
        // Both events refresh the player's HUD when this body is the player's.
        OnWeaponChanged.Invoke();
        OnAmmoChanged.Invoke();
    }

    /// <summary>
    /// The slots keep their weapons; only the hand is emptied and hidden.
    /// </summary>
    public void ChangeToUnarmed()
    {
        if (weapon)
        {
            weapon.CancelReload();
            weapon.GetComponent<SpriteRenderer>().enabled = false;
        }
        unarmed = true;
        if (ArmsAnimator)
            ArmsAnimator.Play("Unarmed");
        OnWeaponChanged.Invoke();
        OnAmmoChanged.Invoke();
    }

    /// <summary>
    /// Throws the held weapon from the hand as a DroppedWeapon with its magazine, empties the slot
    /// and leaves the body unarmed.
    /// </summary>
    public void DropWeapon()
    {
        if (unarmed || !weapons[currentWeapon])
            return;
        GameObject go = new GameObject("DroppedWeapon", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
        go.transform.position = weapon.transform.position;
        go.transform.rotation = weapon.transform.rotation;
        // Mirrored to the side the body faces.
        go.transform.localScale = new Vector3(isRight ? 1 : -1, 1, 1);
        go.AddComponent<DroppedWeapon>().ChangeWeapon(weapons[currentWeapon], weapon.ammo);
        Rigidbody2D dropRb = go.GetComponent<Rigidbody2D>();
        // Thrown at 3 units a second along the weapon's firing direction, on top of the body's own
        // velocity, with a random spin.
        dropRb.velocity = rb.velocity + (Vector2)weapon.transform.right * (isRight ? 3 : -3);
        dropRb.angularVelocity = Random.Range(-200f, 200f);
        weapons[currentWeapon] = null;
        weaponAmmos[currentWeapon] = 0;
        ChangeToUnarmed();
    }

    /// <summary>
    /// Destroyed and dismembered limbs are skipped; null when none are left.
    /// </summary>
    public LimbScript GetClosestLimb(Vector2 pos)
    {
        LimbScript closest = null;
        float best = float.MaxValue;
        foreach (LimbScript limb in limbs)
        {
            if (!limb || limb.dismembered)
                continue;
            float dist = Vector2.Distance(pos, limb.transform.position);
            if (dist < best)
            {
                best = dist;
                closest = limb;
            }
        }
        return closest;
    }

    /// <summary>
    /// Faces right or left by mirroring the body; the look target is mirrored with it so the body
    /// keeps looking ahead.
    /// </summary>
    public void SwitchDir(bool right)
    {
        if (isRight == right)
            return;
        isRight = right;
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(Mathf.Abs(scale.x) * (right ? 1 : -1), scale.y, scale.z);
        // Mirrors the look target about the body's x: at x 2, a target at x 7 becomes x -3.
        targetLookPos.x = 2 * transform.position.x - targetLookPos.x;
    }

    public void DoGrunt()
    {
        if (!isAlive || isRobot || Time.time < nextGrunt)
            return;
        // At least 0.4 s between grunts. Random.Range with ints excludes 4, so grunt1 to grunt3
        // are picked.
        nextGrunt = Time.time + Random.Range(0.4f, 1f);
        Transform head = headTransform ? headTransform : transform;
        Sound.Play(Resources.Load<AudioClip>("Sounds/grunt" + Random.Range(1, 4)), head.position, false, true, head);
    }

    public void DropFur()
    {
        if (furPrefab)
            Destroy(Instantiate(furPrefab, mainTorso.position, Quaternion.identity), 5);
    }

    /// <summary>
    /// Undoes VehicleBase.EnterVehicle: unseats the body and gives it back its collisions.
    /// </summary>
    public void ExitVehicle()
    {
        if (!inVehicle)
            return;
        Destroy(curVehicle.occupJoint);
        curVehicle.occupant = null;
        foreach (VehiclePart part in curVehicle.parts)
            Physics2D.IgnoreCollision(part.GetComponent<Collider2D>(), coll, false);
        if (tails.Length > 0)
            foreach (Collider2D c in tails[0].GetComponentsInChildren<Collider2D>())
                c.enabled = true;
        inVehicle = false;
        curVehicle = null;
        BodyAnimator.SetBool("inVehicle", false);
        // Rotation is locked upright again only in full control; a limp body stays free to turn.
        if (controlState == RagdollState.FullControl)
        {
            rb.freezeRotation = true;
            rb.rotation = 0;
        }
    }
}
