/*
 * Drives weapon, damage and pickup behaviour through small scenes built with LevelBuilder, then
 * checks the numbers the game keeps. The helpers build each scene: Shooter and Player set up the
 * managers and a gun-holding body, Body places targets, and Drop and Cut attach dropped weapons
 * and dismember managers to them. Each test fires with WeaponScript.Shoot or calls reload, pickup
 * or dismember entry points directly. It then advances time with Engine.Frame or Run and asserts
 * on health, ammo, cooldowns, MissionManager counters and spawned objects. Later steps in a test
 * rely on the state the earlier steps left behind.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelBuilder;

public class CombatTests : SceneTest
{
    /// <summary>
    /// Builds a target body at (x, y) whose health only changes through hits. The holder is
    /// inactive while MakeBody adds the body, so Unity defers the new components' Awake and
    /// OnEnable until SetActive(true). Health regeneration is zeroed so health asserts see only
    /// damage taken. The look target is set far to the right at y + 0.4.
    /// </summary>
    static BodyScript Body(float x, string team = "b", WeaponPreset w = null, float y = 0)
    {
        GameObject h = Make("H", new Vector2(x, y));
        h.SetActive(false);
        BodyScript b = MakeBody(h, team, w);
        h.SetActive(true);
        b.healthRegen = 0;
        b.targetLookPos = new Vector2(100, y + 0.4f);
        return b;
    }

    static BodyScript Shooter(WeaponPreset w = null, string team = "a")
    {
        // The player is placed 50 units below the shooting line, away from every shot in these
        // tests.
        MakeManagers();
        MakePlayer(new Vector2(0, -50), null);
        return Body(0, team, w);
    }

    static PlayerScript Player(WeaponPreset w = null)
    {
        MakeManagers();
        PlayerScript p = MakePlayer(Vector2.zero, w ?? MakeWeapon());
        // Aims the mouse at world point (30, 0.4), so the player shoots to the right at y 0.4.
        Engine.SetMousePosition(ToScreen(new Vector2(30, 0.4f)));
        return p;
    }

    /// <summary>
    /// Single throws unless exactly one object of type T exists, so each call also asserts that
    /// there is exactly one.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectsOfType<T>().Single();

    [Fact]
    public void PlayerShotHurtsCountsAndAlertsEnemiesInRange()
    {
        MissionManager m = MakeMission();
        WeaponPreset gun = MakeWeapon();
        gun.falloff = 0.5f;
        PlayerScript p = Player(gun);
        WeaponScript w = p.bodyScript.weapon;
        AIScript near = MakeEnemy(new Vector2(-15, 0), null), far = MakeEnemy(new Vector2(-30, 0), null);
        Engine.Frame(0.02f);
        w.Shoot();
        // The first shot, fired with no enemy in the line, counts as one miss and no hit.
        Assert.Equal((0, 1), (m.hitShots, m.missedShots));
        Assert.True(near.alerted && far.alerted);
        // The near enemy's target becomes the weapon's x. The far one is still alerted, but its
        // target is its own x, -30.
        Assert.Equal(w.transform.position.x, near.targetX);
        Assert.Equal(-30, far.targetX);
        // Disabling both AIScript components stops their updates, so they stay out of the rest of
        // the test.
        near.enabled = far.enabled = false;
        BodyScript e = MakeEnemy(new Vector2(10, 0), null, true).GetComponentInChildren<BodyScript>();
        // The cooldown after a shot is 0.25 (see the assert below), so waiting 0.3 lets the next
        // shot fire.
        Run(0.3f);
        w.Shoot();
        // Worked value: 30 - (9.7 - 1.1) * 0.5 = 30 - 4.3 = 25.7, where 0.5 is the falloff set
        // above. The enemy is therefore expected at 74.3.
        float dmg = 30 - (9.7f - 1.1f) * 0.5f;
        Assert.Equal(100 - dmg, e.health, 2);
        Assert.Equal((1, 1, 4, 0.25f), (m.hitShots, m.missedShots, w.ammo, w.cooldown));
        Assert.Equal(dmg, m.damageDealt, 2);
        // The slowmo bar gains 0.075 per point of damage, so 25.7 damage adds about 1.93.
        Assert.Equal(dmg * 0.075f, p.slowmoBar, 2);
        Assert.Equal(dmg, Find<DamageNumber>().value, 2);
    }

    [Fact]
    public void PenetratingShotCritsAHeadThenHalvesIntoTheNextBodyAndStops()
    {
        WeaponPreset gun = MakeWeapon();
        gun.penetration = 2;
        WeaponScript w = Shooter(gun).weapon;
        // At y -0.7 the first body's head sits in the shot's line at y 0.4. The torso and the body
        // behind it are at head-free height.
        BodyScript head = Body(5, y: -0.7f), torso = Body(8), behind = Body(11);
        Engine.Frame(0.02f);
        w.Shoot();
        // The base damage is 30, and it is doubled to 60 on the head, so health goes 100 to 40 and
        // a gunshot wound sprite is added under the head.
        Assert.Equal(40, head.health, 3);
        Assert.Contains(head.headTransform.GetComponentsInChildren<SpriteRenderer>(), r => r.name == "gunshotwound");
        // After passing the head, the shot does half of 30, 15, to the next torso. With
        // penetration 2 spent, it leaves the third body untouched.
        Assert.Equal(85, torso.health, 3);
        Assert.Equal(100, behind.health);
        // Facing left, the shot shoves a knocked-down body's hit limb on to the left.
        gun.knockback = 5;
        BodyScript knocked = Body(-5);
        // Non-kinematic limbs with no gravity stay still unless the shot moves them, so any x
        // velocity comes from the knockback.
        knocked.limbs.ForEach(l => (l.rb.isKinematic, l.rb.gravityScale) = (false, 0));
        w.body.SwitchDir(false);
        // Waiting 0.5 clears the cooldown before the next shot.
        Run(0.5f);
        knocked.EnterHalfControl();
        w.Shoot();
        Assert.True(knocked.limbs.Sum(l => l.rb.velocity.x) < 0);
    }

    [Fact]
    public void SameTeamHitEndsTheShotButGoodGuysShootThroughAlliedBodies()
    {
        // The ally is on the shooter's team and stands between the shooter at x 0 and the foe at x
        // 8.
        BodyScript s = Shooter(null, "enemies"), ally = Body(4, "enemies", null, 0.5f), foe = Body(8);
        Engine.Frame(0.02f);
        s.weapon.Shoot();
        // Ammo dropped to 5, so the shot was fired, but it ended on the same-team ally and the foe
        // stayed at 100.
        Assert.Equal((5, 100f), (s.weapon.ammo, foe.health));
        s.team = ally.team = "goodguys";
        Run(0.3f);
        s.weapon.Shoot();
        // Once both are "goodguys", the shot passes the ally unharmed and takes 30 from the foe.
        Assert.Equal((100f, 70f), (ally.health, foe.health));
        // This ally is placed at y -0.7, like the head that took the crit in the penetration test.
        Body(2, "goodguys", null, -0.7f);
        Run(0.3f);
        s.weapon.Shoot();
        // Ammo 3 shows this shot was fired, yet the foe is still at 70.
        Assert.Equal((3, 70f), (s.weapon.ammo, foe.health));
    }

    [Fact]
    public void LampsAndSceneryStopTheBulletWhileWaterOnlySplashes()
    {
        WeaponScript w = Shooter().weapon;
        // Layer 4 is Unity's built-in Water layer. The water box reaches up into the shot's line
        // at y 0.4.
        GameObject water = Make("Water", new Vector2(2, -0.8f), null, typeof(BoxCollider2D), typeof(BuoyancyEffector2D), typeof(WaterScript));
        water.tag = "Water";
        water.layer = 4;
        water.GetComponent<BoxCollider2D>().size = new Vector2(1, 2.5f);
        water.GetComponent<BuoyancyEffector2D>().surfaceLevel = 1.2f;
        water.GetComponent<WaterScript>().SplashObject = Resources.Load<GameObject>("Spawnables/GoreChunk");
        GameObject lamp = Make("Lamp", new Vector2(4, 0.4f), null, typeof(BoxCollider2D));
        lamp.tag = "Lamp";
        CrateScript crate = Make("Crate", new Vector2(6, 0.4f), null, typeof(BoxCollider2D), typeof(SpriteRenderer)).AddComponent<CrateScript>();
        crate.health = 50;
        BodyScript b = Body(9);
        Engine.Frame(0.02f);
        w.Shoot();
        // Passing through water spawns its splash object, a GoreChunk clone, and does not stop the
        // shot.
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "GoreChunk(Clone)");
        Run(0.3f);
        // The lamp is destroyed and the crate behind it is untouched, so the first shot ended at
        // the lamp.
        Assert.False(lamp);
        Assert.Equal(50, crate.health);
        w.Shoot();
        // With the lamp gone, the second shot takes 30 from the crate (50 to 20) and stops there,
        // leaving the body behind it at 100.
        Assert.Equal((20f, 100f), (crate.health, b.health));
    }

    [Fact]
    public void RefusedShotCostsNoAmmoAndNoCooldown()
    {
        BodyScript s = Shooter();
        WeaponScript w = s.weapon;
        Engine.Frame(0.02f);
        w.Shoot();
        // Fired in the same frame, the second shot meets the cooldown, so only one round is spent
        // and the cooldown stays at its full 0.25.
        w.Shoot();
        Assert.Equal((5, 0.25f), (w.ammo, w.cooldown));
        Run(0.3f);
        // After 0.3 s, the cooldown value is recorded so the next two checks can show that refused
        // shots leave it as it was.
        float cool = w.cooldown;
        s.EnterNoControl();
        w.Shoot();
        Assert.Equal((5, cool), (w.ammo, w.cooldown));
        s.controlState = BodyScript.RagdollState.FullControl;
        // Full control is restored first, so only the unarmed state is being tested here.
        s.ChangeToUnarmed();
        w.Shoot();
        Assert.Equal((5, cool), (w.ammo, w.cooldown));
    }

    [Fact]
    public void LauncherThrowsAGrenadeThatPassesItsThrower()
    {
        GameObject g = new GameObject("Grenade");
        Engine.AddAsset("Test/Grenade", g);
        g.AddComponent<BoxCollider2D>().size = Vector2.one * 0.2f;
        g.AddComponent<Rigidbody2D>().gravityScale = 0;
        g.AddComponent<GrenadeScript>().startSpeed = 5;
        WeaponPreset gun = MakeWeapon("Launcher");
        gun.shootType = 1;
        gun.tracerLine = g;
        BodyScript s = Shooter(gun);
        // The thrower's own collider stands in the grenade's path.
        s.coll.offset = new Vector2(2.5f, 0);
        Engine.Frame(0.02f);
        s.weapon.Shoot();
        GrenadeScript n = Find<GrenadeScript>();
        // The grenade is spawned at (1.1, 0.4).
        Assert.Equal(new Vector2(1.1f, 0.4f), (Vector2)n.transform.position);
        Run(0.5f);
        Assert.True(n);
        // At startSpeed 5 for 0.5 s it moves 2.5 units: 1.1 + 2.5 = 3.6. It keeps its speed
        // through the thrower's collider and is not destroyed.
        Assert.Equal(3.6f, n.transform.position.x, 1);
    }

    [Fact]
    public void ReloadRefillsFromReserveWithoutMakingRoundsAndDropsACasing()
    {
        BodyScript s = Shooter();
        WeaponScript w = s.weapon;
        Engine.Frame(0.02f);
        w.ammo = 2;
        s.ammoAmount[1] = 5;
        w.ReloadWeapon();
        Run(0.9f);
        // At 0.9 s the reload is still running and the magazine has not changed.
        Assert.Equal((true, 2), (w.isReloading, w.ammo));
        Run(0.2f);
        // Four rounds move from a reserve of 5 into a magazine holding 2, giving 6 and 1. The
        // total stays at 7, and the weaponAmmos slot is updated to match.
        Assert.Equal((false, 6, 1, 6), (w.isReloading, w.ammo, s.ammoAmount[1], s.weaponAmmos[1]));
        w.DoCasing();
        Assert.True(w.casing.isPlaying);
        Run(0.75f);
        // Some 0.75 s after the casing is ejected, a sound plays at volume 0.25.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.volume == 0.25f);
    }

    [Fact]
    public void ReloadTakesSingleRoundsIsCancelledByFiringEndsEarlyAndNeedsRoomAndReserve()
    {
        BodyScript s = Shooter();
        WeaponScript w = s.weapon;
        Engine.Frame(0.02f);
        w.ReloadWeapon();
        // A reload is refused on a full magazine.
        Assert.False(w.isReloading);
        w.ammo = 2;
        s.ammoAmount[1] = 3;
        w.ReloadWeapon();
        w.AddOneBullet();
        // AddOneBullet moves one round from the reserve to the magazine: 2 + 1 = 3 and 3 - 1 = 2.
        Assert.Equal((3, 2), (w.ammo, s.ammoAmount[1]));
        w.Shoot();
        Assert.False(w.isReloading);
        // The shot spent a round (3 to 2) and cancelled the reload, so 1.2 s later no more rounds
        // have come in.
        Run(1.2f);
        Assert.Equal((2, 2), (w.ammo, s.ammoAmount[1]));
        w.ReloadWeapon();
        w.EarlyReloadFinish(false);
        // EarlyReloadFinish moves the whole remaining reserve at once: 2 + 2 = 4, with the reserve
        // at 0.
        Assert.Equal((false, 4, 0), (w.isReloading, w.ammo, s.ammoAmount[1]));
        w.ReloadWeapon();
        // With an empty reserve, a new reload is refused.
        Assert.False(w.isReloading);
    }

    /// <summary>
    /// Spawns a dropped weapon with no gravity, so it stays where it is placed until something
    /// pushes it.
    /// </summary>
    static DroppedWeapon Drop(WeaponPreset w, int ammo, Vector2 pos)
    {
        GameObject g = Make("Dropped", pos, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
        g.GetComponent<Rigidbody2D>().gravityScale = 0;
        DroppedWeapon d = g.AddComponent<DroppedWeapon>();
        d.ChangeWeapon(w, ammo);
        return d;
    }

    [Fact]
    public void PickingUpSwapsTheHeldWeaponAndTouchingTakesAmmo()
    {
        WeaponPreset pistol = MakeWeapon(), rifle = MakeWeapon("Rifle", 10, 8);
        rifle.ammoType = 2;
        BodyScript b = Player(pistol).bodyScript;
        DroppedWeapon d = Drop(rifle, 8, new Vector2(0.5f, 0));
        Run(0.04f);
        // Touching the rifle moves its 8 rounds into ammo type 2's reserve, so the reserve was 30
        // before (38 - 8) and the dropped rifle is left empty.
        Assert.Equal((0, 38), (d.ammoAmount, b.ammoAmount[2]));
        Engine.SetKey(KeyCode.E, true);
        Engine.Frame(0.02f);
        // Pressing E swaps the weapons. The held rifle has 0 rounds because touching it had
        // already emptied it.
        Assert.Equal((rifle, 0), (b.weapon.stats, b.weapon.ammo));
        Assert.Equal((pistol, 6), (d.stats, d.ammoAmount));
        // The dropped pistol keeps its 6 rounds and is thrown to the right at speed 6.
        Assert.Equal(6, d.GetComponent<Rigidbody2D>().velocity.x, 1);
        GameObject dup = Drop(rifle, 5, new Vector2(-0.5f, 0)).gameObject;
        Run(0.04f);
        Assert.Equal(43, b.ammoAmount[2]);
        // A second touching rifle gives up its 5 rounds (38 + 5 = 43). Its DroppedWeapon is
        // replaced by a WepDestroyer, and the object is gone 0.4 s later.
        Assert.Null(dup.GetComponent<DroppedWeapon>());
        Assert.NotNull(dup.GetComponent<WepDestroyer>());
        Run(0.4f);
        Assert.False(dup);
    }

    [Fact]
    public void BackShowsTheTwoWeaponsNotInHand()
    {
        BodyScript b = Shooter();
        // Slot 1 holds the pistol the shooter starts with, and slots 0 and 2 get new weapons.
        WeaponPreset pistol = b.weapons[1], small = MakeWeapon("Small"), big = MakeWeapon("Big");
        b.weapons[0] = small;
        b.weapons[2] = big;
        WeaponBackShow back = b.gameObject.AddComponent<WeaponBackShow>();
        back.active = true;
        back.sprite1 = Make<SpriteRenderer>("Back1");
        back.sprite2 = Make<SpriteRenderer>("Back2");
        Engine.Frame(0.02f);
        // With slot 1 in hand, the back shows slots 0 and 2 in order.
        Assert.Equal((small.sprite, big.sprite), (back.sprite1.sprite, back.sprite2.sprite));
        b.ChangeWeapon(0);
        // After switching to slot 0, the back shows the pistol and the big weapon.
        Assert.Equal((pistol.sprite, big.sprite), (back.sprite1.sprite, back.sprite2.sprite));
    }

    /// <summary>
    /// Makes the limb cuttable: a DismemberManager needing 50 damage, owning only this limb, with
    /// no joints or renderers. A DismemberPasser on the limb points back at the manager.
    /// </summary>
    static DismemberManager Cut(LimbScript limb)
    {
        DismemberManager d = limb.gameObject.AddComponent<DismemberManager>();
        d.body = limb.body;
        d.damageReq = 50;
        d.dismemberLimbs = new[] { limb };
        d.dismemberJoint = new Joint2D[0];
        d.dismemberRender = new SpriteRenderer[0];
        limb.passer = limb.gameObject.AddComponent<DismemberPasser>();
        limb.passer.relevantDismember = d;
        return d;
    }

    [Fact]
    public void EnoughDamageCutsALimbOffOnce()
    {
        // This test expects a 60-damage shot from the "Big" weapon to pass the arm's 50-damage
        // threshold.
        WeaponScript w = Shooter(MakeWeapon("Big", 60)).weapon;
        BodyScript b = Body(5);
        LimbScript arm = b.limbs.First(l => l.limbType == 1), leg = b.limbs.First(l => l.limbType == 2);
        DismemberManager cut = Cut(arm);
        Joint2D joint = arm.gameObject.AddComponent<HingeJoint2D>();
        cut.dismemberJoint = new[] { joint };
        Engine.Frame(0.02f);
        w.Shoot();
        Engine.Frame(0.02f);
        // Losing the arm leaves the body unarmed and its weapon marked as dismembered.
        Assert.True(arm.dismembered && b.unarmed && b.weapon.dismembered);
        // The cut arm is moved to the body's parent, so it is no longer under the body.
        Assert.Same(b.transform.parent, arm.transform.parent);
        // Cutting destroys both the arm's hinge joint and its manager.
        Assert.False(joint || cut);
        Assert.Equal("Pistol", Find<DroppedWeapon>().stats.name);
        // Setting the damage straight to 60 (over 50) cuts the leg on the next updates without a
        // shot.
        Cut(leg).currentDamage = 60;
        Run(1);
        Assert.True(b.noLegs && leg.dismembered);
        Assert.Equal(BodyScript.RagdollState.HalfControl, b.controlState);
        DismemberManager head = Cut(b.limbs.First(l => l.isCritical));
        head.lethal = head.doDeHead = true;
        head.currentDamage = 60;
        Run(0.1f);
        // A lethal, de-heading cut on the critical limb kills the body and destroys its manager.
        Assert.True(b.deHeaded && !head && !b.isAlive);
    }

    [Fact]
    public void DamageNumberShowsTheRoundedDamageRisesAndVanishes()
    {
        MakeManagers();
        GameManager.main.DamageNumber(new Vector3(1, 2), 25.6f, null);
        DamageNumber n = Find<DamageNumber>();
        // A damage of 25.6 is shown rounded as "26".
        Assert.Equal("26", n.GetComponent<TMPro.TextMeshPro>().text);
        Run(0.5f);
        Assert.True(n.transform.position.y > 2.5f);
        Run(0.7f);
        // At 1.2 s in total, the number has been destroyed.
        Assert.False(n);
    }
}
