/*
 * Runs one held firearm for a BodyScript. It keeps magazine ammo and a fire cooldown, and it fires
 * either hitscan pellets or spawned projectiles, applying damage, gore, recoil and camera shake to
 * whatever each ray crosses. Ammo is split between the magazine in ammo and the reserves in
 * body.ammoAmount[stats.ammoType], and each change is copied into
 * body.weaponAmmos[body.currentWeapon]. ReloadWeapon starts the Reload coroutine by name so that
 * EarlyReloadFinish, CancelReload and Shoot can stop it. Update counts cooldown down every frame,
 * and Shoot needs it below zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponScript : MonoBehaviour
{
    /// <summary>
    /// Preset that supplies magazine size, clips, sprites, sounds, damage and ray settings; this
    /// class reads it but never assigns it.
    /// </summary>
    public WeaponPreset stats;
    /// <summary>
    /// Owning body: supplies the animators, reserve ammo, team, recoil and control state, and Shoot
    /// and the reload methods also write into it.
    /// </summary>
    public BodyScript body;
    /// <summary>
    /// Rounds in the magazine. Start sets it to stats.magSize, Shoot removes one only while it is
    /// above zero, and RefillAmmo and AddOneBullet move rounds in from the reserves.
    /// </summary>
    public int ammo;
    /// <summary>
    /// Seconds until the next shot. Update lowers it with no floor and Shoot resets it to
    /// stats.fireDelay, so any negative value means ready.
    /// </summary>
    public float cooldown;
    /// <summary>
    /// True from the start of Reload until its wait ends, or until EarlyReloadFinish or
    /// CancelReload clears it; it also gates AddOneBullet.
    /// </summary>
    public bool isReloading;
    [Tooltip("Put all colliders that you want the gun to ignore here. Things like limbs, the body collider, etc.")]
    public List<Collider2D> ignoredCols = new List<Collider2D>();
    /// <summary>
    /// Hidden from the inspector, so it is not assigned there; DoCasing plays it.
    /// </summary>
    [HideInInspector] public ParticleSystem casing;
    /// <summary>
    /// Set only for special reloads, to the chosen clip's length before reloadSpeedMult is applied.
    /// </summary>
    public float lastAnimLength;
    /// <summary>
    /// Kept in 0..1; Update adds 1.5 per second, so after IdleAnimDelay zeroes it, it is back at 1
    /// after about 0.67 s. Start and Shoot set it straight to 1.
    /// </summary>
    public float animFollowMult;
    /// <summary>
    /// When set, each body or limb hit leaves the target's temporarySlowdown at no less than 0.5.
    /// </summary>
    public bool isRoza;
    /// <summary>
    /// Set by Dismember and checked first in Shoot; nothing in this class clears it.
    /// </summary>
    public bool dismembered = false;
    /// <summary>
    /// Starts with a full magazine, whatever body.weaponAmmos holds, and shows the idle pose and
    /// the normal sprite.
    /// </summary>
    void Start()
    {
        ammo = stats.magSize;
        body.ArmsAnimator.Play(stats.IdleAnim.name);
        GetComponent<SpriteRenderer>().sprite = stats.sprite;
        animFollowMult = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        // No lower bound: with a 0.2 s fireDelay followed by 1 s without firing, cooldown reaches
        // -0.8, which still just means ready.
        cooldown -= Time.deltaTime;

        // Climbs back toward 1 after IdleAnimDelay drops it to 0; the clamp stops it at 1.
        animFollowMult += Time.deltaTime * 1.5f;
        animFollowMult = Mathf.Clamp01(animFollowMult);

        // Only while unarmed do the arms copy the body animator's speed and air values and the
        // body's state flags, so empty arms follow the body's pose; when armed these parameters
        // are left alone here.
        if (body.unarmed){
            body.ArmsAnimator.SetFloat("speed", body.BodyAnimator.GetFloat("speed"));
            body.ArmsAnimator.SetFloat("air", body.BodyAnimator.GetFloat("air"));
            body.ArmsAnimator.SetBool("grounded", body.grounded);
            body.ArmsAnimator.SetBool("climbing", body.isClimbing);
            body.ArmsAnimator.SetBool("inVehicle", body.inVehicle);
            // crouchAmount counts as crouching above 0.5; Shoot's recoil step uses
            // body.isCrouching instead.
            body.ArmsAnimator.SetBool("crouching", body.crouchAmount > 0.5);
            body.ArmsAnimator.SetBool("ragdoll", body.controlState != BodyScript.RagdollState.FullControl);
        }
    }

    /// <summary>
    /// Mirrors Shoot's cooldown and consciousness checks; ammo, unarmed and dismembered are not
    /// checked here.
    /// </summary>
    public bool CanShoot(){
        // A cooldown of exactly 0 still counts as not ready, the same as in Shoot.
        return cooldown < 0 && body.IsConsc();
    }

    /// <summary>
    /// Deactivating the object also makes ReloadWeapon refuse, because it needs activeInHierarchy.
    /// </summary>
    public void Dismember(){
        dismembered = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each time the weapon is enabled, for example when switched back to, the arms restart on the
    /// idle clip instead of a stale fire or reload pose. Unity calls this before Start, so stats
    /// and body must already be assigned.
    /// </summary>
    public void OnEnable() {
        body.ArmsAnimator.Play(stats.IdleAnim.name);
    }

    /// <summary>
    /// Coroutine that plays a reload clip, waits out its scaled length, then refills from the
    /// reserves. If it is stopped by name partway, the code after the yield never runs.
    /// </summary>
    public IEnumerator Reload() {
        int specialAnimIndex = 0;
        // For special reloads, specialAnimIndex picks which clip in specialAnims to play. With
        // magSize 5, ammo 1 and 2 reserve rounds, 2 < 5 and 2 < 4, so the index is 5 - 2 = 3.
        // Otherwise it is ammo. specialAnims needs an entry for every index below magSize.
        if (stats.hasSpecialReload){
            if (body.ammoAmount[stats.ammoType] < stats.magSize && body.ammoAmount[stats.ammoType] < stats.magSize - ammo)
                specialAnimIndex = stats.magSize - body.ammoAmount[stats.ammoType];
            else 
                specialAnimIndex = ammo;
        }

        // Idle plays first; the reload clip then starts at normalized time 0, so it restarts from
        // the beginning even if that state was already playing.
        body.ArmsAnimator.Play(stats.IdleAnim.name);
        if (!stats.hasSpecialReload)
            body.ArmsAnimator.Play(stats.ReloadAnim.name, 0, 0f);
        else {
            body.ArmsAnimator.Play(stats.specialAnims[specialAnimIndex].name, 0, 0f);
            // Read from the same clip that is played, so it matches the wait below.
            lastAnimLength = stats.specialAnims[specialAnimIndex].length;
        }
        // The animator speed and the wait both use reloadSpeedMult, so the clip and the wait end
        // together: a 2 s clip at 1.25 plays and waits 1.6 s.
        body.ArmsAnimator.speed = body.reloadSpeedMult;
        isReloading = true;
        if (!stats.hasSpecialReload)
            yield return new WaitForSeconds(stats.ReloadAnim.length / body.reloadSpeedMult);
        else
            yield return new WaitForSeconds(stats.specialAnims[specialAnimIndex].length / body.reloadSpeedMult);
        // Refill first, then notify listeners, then mirror the magazine into weaponAmmos, so all
        // three agree when isReloading turns false.
        RefillAmmo();
        body.OnAmmoChanged.Invoke();
        body.weaponAmmos[body.currentWeapon] = ammo;
        isReloading = false;
        // Undoes the reload speed so later clips, such as firing, play at normal rate.
        body.ArmsAnimator.speed = 1f;

    }

    /// <summary>
    /// Starts a reload only if the weapon is active, not already reloading, not full, has reserves
    /// and the body is armed. Starting by string is what lets StopCoroutine("Reload") elsewhere
    /// stop it.
    /// </summary>
    public void ReloadWeapon() {
        if (gameObject.activeInHierarchy && !isReloading && ammo != stats.magSize && body.ammoAmount[stats.ammoType] > 0 && !body.unarmed)
            StartCoroutine("Reload");
    }

    /// <summary>
    /// Plays the casing particles now and the casing sound 0.4 to 0.7 s later.
    /// </summary>
    public void DoCasing() {
        casing.Play();
        Invoke("CasingSound", Random.Range(0.4f, 0.7f));
    }

    public void CasingSound() {
        // The integer Random.Range excludes its upper bound, so the clip name is 1 to 20; the
        // sound plays one unit below the weapon.
        Sound.Play(Resources.Load<AudioClip>("Sounds/Casing/" + Random.Range(1, 21).ToString()), transform.position + Vector3.down, false, true, null, 0.25f, 1f);
    }
    /// <summary>
    /// Tops the magazine up from the reserves. With magSize 30 and ammo 10: reserves 50 become 30
    /// with ammo 30; reserves 15 all go in for ammo 25 and reserves 0; reserves 25 become 5 with
    /// ammo 30. The first and last branches compute the same result.
    /// </summary>
    public void RefillAmmo() {
        if (body.ammoAmount[stats.ammoType] >= stats.magSize) {
            body.ammoAmount[stats.ammoType] += ammo - stats.magSize;
            ammo = stats.magSize;
        } else if (ammo + body.ammoAmount[stats.ammoType] <= stats.magSize) {
            ammo += body.ammoAmount[stats.ammoType];
            body.ammoAmount[stats.ammoType] = 0;
        } else {
            body.ammoAmount[stats.ammoType] += ammo - stats.magSize;
            ammo = stats.magSize;
        }
    }

    /// <summary>
    /// Used through Invoke after an early non-rack finish. If a shot has set cooldown above zero in
    /// the meantime, it does nothing, so the fire clip is not replaced. Otherwise it restores the
    /// idle clip and the normal sprite, which may have been the empty sprite.
    /// </summary>
    public void IdleAnimDelay() {
        if (cooldown <= 0) {
            body.ArmsAnimator.Play(stats.IdleAnim.name);
            animFollowMult = 0f;
            GetComponent<SpriteRenderer>().sprite = stats.sprite;
        }
    }

    /// <summary>
    /// Ends a running reload early. Unless isRack is true, this needs at least one round already in
    /// the magazine; otherwise the call is ignored and the coroutine keeps going. The refill
    /// happens here and the coroutine is stopped, so its own RefillAmmo never runs a second time.
    /// </summary>
    public void EarlyReloadFinish(bool isRack) {
        if (isReloading) {
            if (ammo > 0 || (ammo == 0 && isRack)) {
                RefillAmmo();
                body.OnAmmoChanged.Invoke();
                body.weaponAmmos[body.currentWeapon] = ammo;
                isReloading = false;
                body.ArmsAnimator.speed = 1f;
                StopCoroutine("Reload");
                // A rack finish goes without the idle reset; otherwise the idle pose returns 0.1 s
                // later through IdleAnimDelay.
                if (!isRack)
                    Invoke("IdleAnimDelay", 0.1f);
            }
        }
    }

    /// <summary>
    /// Moves one round from the reserves into the magazine during a reload. It leaves isReloading
    /// set, so the reload goes on until its wait ends or it is finished early or cancelled.
    /// </summary>
    public void AddOneBullet() {
        if (isReloading && ammo != stats.magSize && body.ammoAmount[stats.ammoType] > 0) {
            body.ammoAmount[stats.ammoType] -= 1;
            ammo += 1;
            body.OnAmmoChanged.Invoke();
            body.weaponAmmos[body.currentWeapon] = ammo;
        }
    }

    /// <summary>
    /// Stops the reload without refilling. Rounds already moved by AddOneBullet stay in the
    /// magazine.
    /// </summary>
    public void CancelReload() {
        if (isReloading) {
            StopCoroutine("Reload");
            body.ArmsAnimator.speed = 1f;
            GetComponent<SpriteRenderer>().sprite = stats.sprite;
            isReloading = false;
            body.ArmsAnimator.Play(stats.IdleAnim.name);
        }
    }

    /// <summary>
    /// None of these early returns changes state, so a refused shot costs no ammo and sets no
    /// cooldown.
    /// </summary>
    public void Shoot(){
        // Checks run in order: dismembered, unconscious, cooldown, empty magazine, unarmed.
        if (dismembered){
            return;
        }
        if (!body.IsConsc()){
            return;
        } else if (cooldown >= 0){
            return;
        } else if (ammo <= 0){
            return;
        } else if (body.unarmed){
            return;
        }
        animFollowMult = 1f;
        // Firing during a reload cancels it; any rounds already added by AddOneBullet are kept.
        if (isReloading){
            CancelReload();
        }
        cooldown = stats.fireDelay;
        // +1 when facing right and -1 when facing left; it flips the shot direction, the knockback
        // and the hit impulses.
        float invert = 1;
        if (!body.isRight)
            invert = -1;
        
        body.ArmsAnimator.Play(stats.FireAnim.name, 0, 0f);
        // Player and non-player shots differ only in Sound.Play's third argument and in 0.7 versus
        // 1 for the sixth.
        if (body.isPlayer)
            Sound.Play(stats.fireSound, transform.position, true, false, null, 0.7f, 1f);
        else
            Sound.Play(stats.fireSound, transform.position, false, false, null, 1f, 1f);

        // Checked before the decrement, so it fires on the shot that empties the magazine.
        if (ammo == 1 && stats.emptySound)
            Sound.Play(stats.emptySound, transform.position, false, false, null, 1f, 1f);

        ammo -= 1;
        // Kept in step with ammo so the body's per-weapon record matches after each shot.
        body.weaponAmmos[body.currentWeapon] = ammo;

        // The empty sprite stays until Start, IdleAnimDelay or CancelReload sets stats.sprite
        // again.
        if (ammo == 0 && stats.emptySprite != null)
            GetComponent<SpriteRenderer>().sprite = stats.emptySprite;
        

        // Crouching cuts added recoil to 70%: recoil 20 adds 14.
        if (!body.isCrouching)
            body.currentRecoil += stats.recoil;
        else
            body.currentRecoil += stats.recoil * 0.7f;

        if (stats.muzzleFlash){
            // Spawned at the barrel in world space and destroyed after 0.4 s.
            Destroy(Instantiate(stats.muzzleFlash, transform.TransformPoint(stats.barrelPosition), Quaternion.identity), 0.4f);
        }
        // Self-knockback points against the firing direction and scales with bulletAmount, so an
        // 8-pellet shot pushes eight times as hard as one pellet. In full control it goes to
        // body.rb with factor 80; otherwise it goes to the Rigidbody2D on the arms' parent with
        // factor 60.
        if (body.controlState == BodyScript.RagdollState.FullControl)
            body.rb.AddForce(-transform.right * invert * stats.knockback * stats.selfKnockbackMult * 80 * stats.bulletAmount);
        else
            body.Arms.transform.parent.GetComponent<Rigidbody2D>().AddForce(-transform.right * invert * stats.knockback * stats.selfKnockbackMult * 60 * stats.bulletAmount);

        
        // Player shots only: alert opposing AI within 40 units on the Default layer, shake the
        // camera, and add to the saved shot counter.
        if (body.isPlayer){
            Collider2D[] cols = Physics2D.OverlapCircleAll(body.transform.position, 40f, LayerMask.GetMask("Default"));
            foreach (Collider2D col in cols){
                if (col.TryGetComponent<BodyScript>(out BodyScript bod)){
                    if (!bod.isPlayer){
                        // The AIScript is looked up on the parent of the hit body's transform.
                        if (bod.transform.parent.TryGetComponent<AIScript>(out AIScript ai)){
                            if (bod.team != body.team){
                                ai.alerted = true;
                                // lastSeen moves only if this AI's target is this shooter.
                                if (ai.targetBody == body)
                                    ai.lastSeen = body.transform.position;
                                // The AI moves toward the gun's x only within
                                // GameManager.main.maxAlertDist of the gun.
                                if (Vector2.Distance(bod.transform.position, transform.position) < GameManager.main.maxAlertDist)
                                    ai.targetX = transform.position.x;
                                ai.CustomLook(transform.position, 5f);
                            }
                        }
                    }
                }
            }
            // Shake scales with recoil: recoil 10 gives up to ±0.4 offset on each axis and up to
            // ±0.3 rotation.
            CameraFollow.cam.AddOffset(new Vector2(Random.Range(-stats.recoil, stats.recoil) * 0.04f, Random.Range(-stats.recoil, stats.recoil) * 0.04f));
            CameraFollow.cam.AddRot(Random.Range(-stats.recoil, stats.recoil) * 0.03f);
            // Stored in PlayerPrefs, so the count carries across sessions.
            PlayerPrefs.SetInt("shotsFired", PlayerPrefs.GetInt("shotsFired") + 1);
        }
        
        // One pass per pellet. With bulletAmount of 0 or less, no pellet runs, but ammo, cooldown,
        // recoil and knockback above have already been applied.
        for (int i = 0; i < stats.bulletAmount; i++){
            // 0 casts rays here and 1 spawns a projectile below; any other value fires nothing.
            if (stats.shootType == 0) {
                // Penetration budget for this pellet: a body costs 2, a limb costs 1, and a lamp
                // or any other solid sets it to -1. The ray stops after the hit that brings it to
                // -1 or below. With penetration 2, it goes through a body (0) and stops at the
                // next limb (-1).
                int tempPens = stats.penetration;
                float damageMult = 1;

                if (stats.name == "Garand" && !body.isPlayer)
                    damageMult = 0.82f;
                
                // Checks for ground between the weapon's centerline and the muzzle; a muzzle that
                // pokes into ground starts its ray at the ground surface instead.
                RaycastHit2D groundHit = Physics2D.Linecast(transform.TransformPoint(0, stats.barrelPosition.y,0), transform.TransformPoint(stats.barrelPosition), LayerMask.GetMask("Ground"));
                Vector2 startPoint = transform.TransformPoint(stats.barrelPosition);
                if (groundHit)
                    startPoint = groundHit.point;
                // Aim is forward plus up × bulletSpread × a random value in [-1, 1], normalized,
                // so a spread of 0.1 strays up to about 5.7 degrees. Hits are walked in the order
                // RaycastAll returns them.
                RaycastHit2D[] hits = Physics2D.RaycastAll(startPoint, (transform.right * invert + transform.up * stats.bulletSpread * Random.Range(-1f,1f)).normalized, stats.range, LayerMask.GetMask("Entity", "EntityStand", "Ground", "Default", "Water"));

                // Set once a still-living target is struck; decides hit versus miss for the
                // mission tally below.
                bool otherHit = false;
                bool countShot = true; // a dead limb hit leaves the shot out of the player's count
                foreach (RaycastHit2D h in hits) {
                    // An ignored collider neither hurts nor stops the ray.
                    if (!ignoredCols.Contains(h.collider)){
                        if (h.transform.CompareTag("Water"))
                        {
                            // A splash appears only when the hit is above a point 0.5 below the
                            // effector's surface level. Water never spends penetration or stops
                            // the ray.
                            if (h.point.y > h.transform.position.y + h.transform.GetComponent<BuoyancyEffector2D>().surfaceLevel - 0.5f) {
                                GameObject splash = Instantiate(h.transform.GetComponent<WaterScript>().SplashObject, h.point + Vector2.up, Quaternion.identity);
                                ParticleSystem sys = splash.GetComponent<ParticleSystem>();
                                ParticleSystem.MainModule main = sys.main;
                                main.startSpeed = new ParticleSystem.MinMaxCurve(4, 8);
                                main.startLifetime = 0.5f;
                                ParticleSystem.EmissionModule em = sys.emission;
                                // A burst of 25 particles at time 0, in one cycle.
                                em.SetBurst(0, new ParticleSystem.Burst(0f, 25, 1, 1f));
                                Destroy(splash, 1.2f);
                            }
                        } else {
                        // Shooting damage
                            float damage = Mathf.Clamp(stats.damage + Random.Range(-stats.damageRange, stats.damageRange) - h.distance * stats.falloff, 1, 999999) * damageMult;

                            float critDamage = 0;

                            // Any hit rigidbody gets an impulse along the shot, bodies included,
                            // before the type checks.
                            if (h.rigidbody)
                                h.rigidbody.AddForceAtPosition(transform.right * stats.knockback * 1.6f * invert * damageMult, h.point, ForceMode2D.Impulse);
                        
                            // A whole body was hit: damage, crits, stats, effects, then reduced
                            // damage for anything further along.
                            if (h.collider.TryGetComponent<BodyScript>(out BodyScript hitBody)){
                                // Spent before the team check, so a same-team body still uses up
                                // penetration.
                                tempPens -= 2;
                                // No collisions with other nomans AND allies nohow
                                if (hitBody.team == body.team) {
                                    if (body.team == "goodguys")
                                        continue;
                                    else {
                                        if (Random.Range(0f,1f) < 0.05f) {
                                            hitBody.team = "rebel";
                                            if (hitBody.GetComponentInParent<AIScript>()) {
                                                hitBody.GetComponentInParent<AIScript>().targetBody = body;
                                            }
                                        }
                                        // This return leaves Shoot itself, so this pellet's tally,
                                        // any later pellets and the knockDownShot step are
                                        // skipped.
                                        return;
                                    }
                                }

                                // Hitting the limb instead of body due to accuracy(if they are crouching)
                                LimbScript closestLimb = hitBody.GetClosestLimb(h.point + (Vector2)transform.right * 0.1f * invert);

                                // Spill shit
                                closestLimb.BloodDrop();
                                // The point is nudged 0.1 along the shot, so the limb chosen is
                                // the one just past the entry point.
                                closestLimb.DoWallDrop(transform.right * invert);

                                // Crouch on hit
                                if (hitBody.crouchAmount < 0.4f)
                                    hitBody.crouchAmount += 0.15f;

                                // Non-player targets lose 1.5 stamina per point of damage and the
                                // player loses 1.38.
                                hitBody.health -= damage;
                                if (!hitBody.isPlayer)
                                    hitBody.stamina -= damage*1.5f;
                                else
                                    hitBody.stamina -= damage*1.38f;

                                
                                // Heavy hits above 25 on non-robots spawn a gore splash parented
                                // to the limb, removed after 10 s.
                                if (damage > 25 && !hitBody.isRobot){
                                    GameObject p = Instantiate((GameObject)Resources.Load("Spawnables/BloodSplashGoreBleed"), closestLimb.transform.position, Quaternion.identity, closestLimb.transform);
                                    hitBody.DropFur();
                                    Destroy(p, 10f);
                                }
                                // Crit
                                if (closestLimb.isCritical){
                                    // Extra damage on critical limbs: 20 damage with critDamage
                                    // 1.5 adds 30, for a total of 50.
                                    critDamage = damage * stats.critDamage;
                                    Sound.Play(hitBody.headshotSound, closestLimb.transform.position, false);
                                    hitBody.health -= critDamage;
                                    hitBody.stamina -= critDamage;
                                    if (!hitBody.isPlayer && MissionManager.main)
                                        MissionManager.main.headShots += 1;
                                }

                                // Slowmo
                                if (body.isPlayer && !PlayerScript.player.inSlowmo && hitBody.isAlive){
                                    // The slowmo bar grows by 7.5% of total damage: a 50-point hit
                                    // adds 3.75.
                                    PlayerScript.player.slowmoBar += (damage + critDamage) * 0.075f;
                                }

                                // Mission damage totals count only hits on bodies still alive at
                                // this point.
                                if (hitBody.isAlive){
                                    otherHit = true; // We actually hit shit
                                    if (MissionManager.main) {
                                        if (hitBody.isPlayer)
                                            MissionManager.main.damageReceived += damage + critDamage;
                                        else
                                            MissionManager.main.damageDealt += damage + critDamage;
                                    }
                                }

                                // Call this dude out
                                hitBody.Damaged(closestLimb.isCritical);
                                hitBody.DoGrunt();

                                // Wound
                                DoWound(closestLimb, h.point + (Vector2)transform.right * 0.3f * invert, transform.right * invert, stats.bloodSplash);

                                // Number
                                GameManager.main.DamageNumber(closestLimb.transform.position, damage + critDamage, hitBody);

                                // Only base damage, without the crit part, adds to the dismember
                                // counter.
                                if (closestLimb.passer)
                                    closestLimb.passer.relevantDismember.currentDamage += damage;


                                // Recoil
                                if (closestLimb.limbType == 1){
                                    // limbType 1 gets aim punch only while the target's recoil
                                    // magnitude is under 250, and it is halved when crouched. The
                                    // player's amount flips sign after each hit, so punches
                                    // alternate direction.
                                    if (Mathf.Abs(closestLimb.body.currentRecoil) < 250){
                                        float aimPunchMult = 1;
                                        if (closestLimb.body.crouchAmount > 0.5f){
                                            aimPunchMult = 0.5f;
                                        }
                                        if (closestLimb.body.isPlayer){
                                            closestLimb.body.currentRecoil += PlayerScript.player.aimPunchAmount * aimPunchMult;
                                            PlayerScript.player.aimPunchAmount *= -1;
                                        }
                                        else
                                            closestLimb.body.currentRecoil += Random.Range(-140f, 140f) * aimPunchMult;
                                    }
                                } else if (closestLimb.limbType == 2){
                                    // limbType 2 slows the target by 0.065 per damage point: 20
                                    // damage adds 1.3.
                                    closestLimb.body.temporarySlowdown += damage * 0.065f;
                                }

                                // Shoving
                                if (hitBody.controlState != BodyScript.RagdollState.FullControl){
                                    // The shove applies only to bodies out of full control.
                                    closestLimb.rb.AddForceAtPosition(transform.right * invert * stats.knockback * 1.65f, h.point, ForceMode2D.Impulse);
                                }

                                // Shkply Camera
                                if (hitBody.isPlayer){
                                    // Player camera shake scales with total damage: 10 damage
                                    // gives up to ±3 offset per axis and ±2 rotation. A crack
                                    // appears above 20 base damage or on a crit.
                                    CameraFollow.cam.AddOffset(new Vector2(Random.Range(-damage - critDamage, damage + critDamage) * 0.3f, Random.Range(-damage - critDamage, damage + critDamage) * 0.3f));
                                    CameraFollow.cam.AddRot(Random.Range(-damage - critDamage, damage + critDamage) * 0.2f);
                                    if (damage > 20 || closestLimb.isCritical)
                                        CameraFollow.cam.CreateScreenCrack();
                                }

                                // APRS-13 gaming
                                if (isRoza)
                                    if (hitBody.temporarySlowdown < 0.5f)
                                        hitBody.temporarySlowdown = 0.5f;
                            
                                // Each body passed through cuts later hit damage on this pellet to
                                // a third; a limb halves it.
                                damageMult *= 0.33f;
                            
                            } else if (h.collider.TryGetComponent<LimbScript>(out LimbScript limb)){
                                // A limb costs one penetration. A same-team limb ends Shoot at
                                // once, with no "goodguys" exception here.
                                tempPens -= 1;
                                if (limb.body.team == body.team) {
                                    return;
                                }
                                // A dismembered limb takes no damage, but it still bleeds, shows a
                                // number, gets a wound and halves later damage.
                                if (!limb.dismembered){
                                    limb.body.health -= damage;
                                    // Hitting a dead body's limb keeps this pellet out of the
                                    // hit/miss tally.
                                    if (limb.body.isAlive)
                                        otherHit = true;
                                    else
                                        countShot = false;
                                    if (!limb.body.isPlayer)
                                        limb.body.stamina -= damage*1.5f;
                                    else
                                        limb.body.stamina -= damage*1.38f;

                                    
                                    if (damage > 25 && !limb.body.isRobot){
                                        GameObject p = Instantiate((GameObject)Resources.Load("Spawnables/BloodSplashGoreBleed"), limb.transform.position, Quaternion.identity, limb.transform);
                                        limb.body.DropFur();
                                        Destroy(p, 10f);
                                    }
                                    // Crit
                                    if (limb.isCritical){
                                        critDamage = damage * stats.critDamage;
                                        Sound.Play(limb.body.headshotSound, limb.transform.position, false);
                                        limb.body.health -= critDamage;
                                        limb.body.stamina -= critDamage;
                                        // Unlike the body branch, a headshot counts here only if
                                        // the body is still alive after the damage.
                                        if (limb.body.isAlive && !limb.body.isPlayer && MissionManager.main)
                                            MissionManager.main.headShots += 1;
                                    }
                                    // The hit marker sound plays only for player hits on limbs.
                                    if (body.isPlayer){
                                    Sound.Play(Resources.Load<AudioClip>("Sounds/Hitmark"),Vector2.zero, true, false);
                                    // Slowmo
                                        if (!PlayerScript.player.inSlowmo && limb.body.isAlive)
                                            PlayerScript.player.slowmoBar += (damage + critDamage) * 0.075f;
                                    }

                                    if (limb.body.isAlive){
                                        otherHit = true; // We actually hit shit
                                        if (MissionManager.main) {
                                            if (limb.body.isPlayer)
                                                MissionManager.main.damageReceived += damage + critDamage;
                                            else
                                                MissionManager.main.damageDealt += damage + critDamage;
                                        }
                                    }

                                    limb.body.Damaged(limb.isCritical);
                                    limb.body.DoGrunt();
                                }
                                limb.BloodDrop();
                                limb.DoWallDrop(transform.right * invert);

                                // Wound
                                GameObject splash = stats.bloodSplash;
                                // The water blood splash replaces the preset's splash when the
                                // limb's body is in water.
                                if (limb.body.isInWater)
                                    splash = (GameObject)Resources.Load("Spawnables/BloodSplashWater");
                                DoWound(limb, h.point, transform.right * invert, splash);

                                // Number
                                GameManager.main.DamageNumber(limb.transform.position, damage + critDamage, limb.body);

                                if (limb.passer)
                                    limb.passer.relevantDismember.currentDamage += damage;


                                // Recoil
                                if (limb.limbType == 1){
                                    if (limb.body.isPlayer){
                                        limb.body.currentRecoil += PlayerScript.player.aimPunchAmount;
                                        PlayerScript.player.aimPunchAmount *= -1;
                                    }
                                    else
                                        limb.body.currentRecoil += Random.Range(-140f, 140f);
                                } else if (limb.limbType == 2){
                                    limb.body.temporarySlowdown += damage * 0.065f;
                                }

                                
                                // Shkply Camera
                                if (limb.body.isPlayer){
                                    CameraFollow.cam.AddOffset(new Vector2(Random.Range(-damage - critDamage, damage + critDamage) * 0.3f, Random.Range(-damage - critDamage, damage + critDamage) * 0.3f));
                                    CameraFollow.cam.AddRot(Random.Range(-damage - critDamage, damage + critDamage) * 0.2f);
                                    if (damage > 20 || limb.isCritical)
                                        CameraFollow.cam.CreateScreenCrack();
                                }

                                // APRS-13 gaming
                                if (isRoza)
                                    if (limb.body.temporarySlowdown < 0.5f)
                                        limb.body.temporarySlowdown = 0.5f;
                            
                            
                                // Each limb passed through halves the damage for later hits on
                                // this pellet.
                                damageMult *= 0.5f;
                            } else if (h.transform.gameObject.CompareTag("Lamp")) {
                                Destroy(h.transform.gameObject);
                                Sound.Play((AudioClip)Resources.Load("Sounds/LightBreak"), h.point);
                                Instantiate(Resources.Load("Spawnables/LampShards"), h.point, Quaternion.identity);
                                Destroy(Instantiate(Resources.Load("Spawnables/Shock"), h.transform.position, Quaternion.identity), 15f);
                                tempPens = -1;
                            } else {
                                // Glass marks the hit point; other receivers take only the damage.
                                GlassScript glass;
                                // These receivers get the preset's base stats.damage, without
                                // spread, falloff or damageMult.
                                if (h.collider.TryGetComponent<GlassScript>(out glass))
                                    glass.Damage(stats.damage, h.point);
                                else
                                    h.collider.gameObject.SendMessage("Damage", stats.damage, SendMessageOptions.DontRequireReceiver);
                                // HitSounds needs at least one clip, or this index is out of
                                // range.
                                Sound.Play(stats.HitSounds[Random.Range(0, stats.HitSounds.Count)], h.point);
                                SpriteRenderer rend;
                                if (h.collider.TryGetComponent<SpriteRenderer>(out rend)){
                                    // Bullet hole
                                    GameObject bl = new GameObject("BulletHole", typeof(SpriteRenderer));

                                        // The integer range picks hole sprite 1 to 6.
                                        bl.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Bhole/" + Random.Range(1, 7).ToString());
                                        bl.GetComponent<SpriteRenderer>().sortingOrder = rend.sortingOrder + 1;
                                        bl.GetComponent<SpriteRenderer>().sortingLayerName = rend.sortingLayerName;
                                        bl.GetComponent<SpriteRenderer>().material = Resources.Load<Material>("BaseSpriteMaterial");

                                        // The hole is pushed 0.03 to 0.25 against the normal, into
                                        // the surface. Its right axis turns to face the normal,
                                        // and it is parented so it moves with the object.
                                        bl.transform.position = h.point + h.normal * Random.Range(-0.03f, -0.25f);
                                        bl.transform.rotation = Quaternion.FromToRotation(Vector3.right, h.normal);
                                        bl.transform.SetParent(h.transform);
                                
                            
                                }
                                if (stats.hitSpark){
                                    Destroy(Instantiate(stats.hitSpark, h.point, Quaternion.identity), 5f);
                                }
                                // Any other solid stops the ray.
                                tempPens = -1;
                            }
                            // Fire thing
                            if (h.collider.GetComponent<Flammable>()){
                                GameObject flame = Instantiate(Resources.Load<GameObject>("Spawnables/FireParticle"), h.point, Quaternion.identity);
                                flame.transform.SetParent(h.transform);
                            }

                            // Penetration
                            if (tempPens <= -1){
                                if (stats.tracerLine){
                                    // Tracer stuff
                                    GameObject line = Instantiate(stats.tracerLine, Vector2.zero, Quaternion.identity);
                                    Destroy(line, 0.05f);
                                    LineRenderer lr = line.GetComponent<LineRenderer>();
                                    lr.SetPosition(0, transform.TransformPoint(stats.barrelPosition));
                                    lr.SetPosition(1, h.point);
                                }

                                break;
                            }
                        }
                    }
                }

                // Counted once per pellet, so an 8-pellet shot adds 8 to hits or misses.
                if ((body.isPlayer && MissionManager.main) && countShot){
                    if (otherHit)
                        MissionManager.main.hitShots += 1;
                    else
                        MissionManager.main.missedShots += 1;     
                }
            }
            else if (stats.shootType == 1){
                // shootType 1 reuses tracerLine as the projectile prefab. It is aimed with the
                // same spread rule as the ray and told its owner through SetBody.
                GameObject bullet = Instantiate(stats.tracerLine, transform.TransformPoint(stats.barrelPosition), Quaternion.identity);
                bullet.transform.right = (transform.right * invert + transform.up * stats.bulletSpread * Random.Range(-1f,1f)).normalized;
                bullet.SendMessage("SetBody", body, SendMessageOptions.DontRequireReceiver);
            }
        }

        // A knock-down weapon drops the shooter into half control for shockTime 1, but only from
        // full control.
        if (stats.knockDownShot){
            if (body.controlState == BodyScript.RagdollState.FullControl){
                body.EnterHalfControl();
                body.shockTime = 1f;
            }
        }
    }

    /// <summary>
    /// Adds a wound sprite on the limb, tinted with the body's blood color at 0.9 alpha and drawn
    /// just above it. For non-robot bodies it also adds an optional blood splash. woundSprites
    /// needs at least one entry.
    /// </summary>
    public void DoWound(LimbScript limb, Vector2 hitpoint, Vector2 dir, GameObject splash = null) {
        // Bullet hole
        GameObject wound = new GameObject("gunshotwound", typeof(SpriteRenderer));
        wound.GetComponent<SpriteRenderer>().sprite = stats.woundSprites[Random.Range(0, stats.woundSprites.Count)];
        wound.GetComponent<SpriteRenderer>().sortingLayerName = limb.GetComponent<SpriteRenderer>().sortingLayerName;
        wound.GetComponent<SpriteRenderer>().sortingOrder = limb.GetComponent<SpriteRenderer>().sortingOrder + 1;
        wound.GetComponent<SpriteRenderer>().color = new Color(limb.body.bloodColor.r, limb.body.bloodColor.g, limb.body.bloodColor.b, 0.9f);
        wound.GetComponent<SpriteRenderer>().material = Resources.Load<Material>("BaseSpriteMaterial");

        wound.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        // Critical limbs place the wound 10 to 90% of the way from the hit point to the limb's
        // center; others place it 40 to 90%, nearer the center.
        if (limb.isCritical)
            wound.transform.position = Vector2.Lerp(hitpoint, limb.transform.position, Random.Range(0.1f,0.9f));
        else
            wound.transform.position = Vector2.Lerp(hitpoint, limb.transform.position, Random.Range(0.4f,0.9f));
        // Parented after positioning, so the wound keeps its world placement and then moves with
        // the limb.
        wound.transform.SetParent(limb.transform);

        // Blood Square Splash
        if (splash && !limb.body.isRobot) {
            // The rotation turns dir onto the world right axis. The splash is removed after 20 s,
            // and robots get none.
            Destroy(Instantiate(splash, wound.transform.position, Quaternion.FromToRotation(dir, Vector2.right)), 20f);
        }
    }
}
