/*
 * Tests the level hazards (kill zones, incinerators, water, oxygenless areas, fire and explosions)
 * against bodies built in a scene whose player stands far away. Zone makes trigger boxes that
 * carry each hazard component, and Body, Move, Fire and Gibbable build and move the things they
 * act on. Each test runs the physics for a set time and then asserts on health, oxygen, life
 * state, dismemberment and the objects that were spawned or destroyed. The expected values are
 * worked out from each zone's placement relative to the limbs of a body.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelBuilder;
using Object = UnityEngine.Object;

public class HazardTests : SceneTest
{
    /// <summary>
    /// Unlike the combat helper, health regeneration is left on. The holder is inactive while
    /// MakeBody runs, so the new components' Awake and OnEnable wait for SetActive(true).
    /// </summary>
    static BodyScript Body(float x, float y, WeaponPreset w = null)
    {
        GameObject h = Make("Holder", new Vector2(x, y));
        h.SetActive(false);
        BodyScript b = MakeBody(h, "enemies", w);
        h.SetActive(true);
        return b;
    }

    static void Scene()
    {
        MakeManagers();
        // The player is put 30 units to the left, outside every zone and blast in these tests.
        MakePlayer(new Vector2(-30, 0), null);
    }

    /// <summary>
    /// Builds a trigger box of size w by h at (x, y), with the given components added.
    /// </summary>
    static GameObject Zone(float x, float y, float w, float h, params Type[] types)
    {
        GameObject g = Make("Zone", new Vector2(x, y), null, types);
        BoxCollider2D c = g.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = true;
        return g;
    }

    static void Move(BodyScript b, float vy)
    {
        foreach (Rigidbody2D rb in b.GetComponentsInChildren<Rigidbody2D>())
        {
            rb.velocity = new Vector2(0, vy);
        }
    }

    /// <summary>
    /// Counts only root objects, since children are excluded by the parent check. Names are matched
    /// by prefix, so clones such as "Splash(Clone)" match.
    /// </summary>
    static int Count(string name)
    {
        return Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(name) && !t.parent);
    }

    static FireScript Fire(float x, float y)
    {
        return Object.Instantiate(Resources.Load<GameObject>("Spawnables/FireParticle"), new Vector2(x, y), Quaternion.identity).GetComponent<FireScript>();
    }

    /// <summary>
    /// Makes limb 0 the head: a 100-damage manager that de-heads the body and owns only that limb.
    /// </summary>
    static LimbScript Gibbable(BodyScript b)
    {
        LimbScript head = b.limbs[0];
        DismemberManager d = head.gameObject.AddComponent<DismemberManager>();
        d.body = b;
        d.damageReq = 100;
        d.doDeHead = true;
        d.dismemberLimbs = new[] { head };
        d.dismemberJoint = new Joint2D[0];
        d.dismemberRender = new SpriteRenderer[0];
        d.dismemberSprites = new Sprite[0];
        return head;
    }

    [Fact]
    public void KillZoneKillsALimbThatEntersAndGibsTheHead()
    {
        Scene();
        BodyScript b = Body(0, 0);
        LimbScript head = Gibbable(b);
        // The small zone at y 1.3 covers only limb 0, the head.
        Zone(0, 1.3f, 0.2f, 0.2f, typeof(KillZone)).GetComponent<KillZone>().gibHead = true;
        Run(0.1f);
        Assert.False(b.isAlive);
        Assert.True(head.dismembered && b.deHeaded);
    }

    [Fact]
    public void KillZoneKillsAndGibsABodyColliderButSparesADismemberedLimb()
    {
        Scene();
        BodyScript b = Body(0, 0), cut = Body(10, 0);
        Gibbable(b);
        cut.limbs[0].dismembered = true;
        // This zone sits at the body's origin, so it touches the body's own collider rather than a
        // limb.
        Zone(0, 0, 0.1f, 0.1f, typeof(KillZone)).GetComponent<KillZone>().gibHead = true;
        // This zone covers only the second body's head, which has already been marked as
        // dismembered.
        Zone(10, 1.3f, 0.2f, 0.2f, typeof(KillZone));
        Run(0.1f);
        Assert.True(!b.isAlive && b.deHeaded);
        Assert.True(cut.isAlive);
    }

    [Fact]
    public void IncineratorDestroysLooseObjectsHidesTheDeadAndBurnsTheLiving()
    {
        Scene();
        GameObject box = Make("Box", new Vector2(5, 0), null, typeof(BoxCollider2D), typeof(Rigidbody2D));
        BodyScript dead = Body(0, 5.5f), live = Body(10, 0);
        Chatter chatter = dead.limbs[0].gameObject.AddComponent<Chatter>();
        dead.Death();
        Zone(5, 0, 20, 6, typeof(Incinerator));
        // Only the body moves; its limbs fall with it.
        dead.rb.velocity = new Vector2(0, -30);
        Run(0.1f);
        Assert.True(!box && !chatter);
        Assert.False(dead.gameObject.activeSelf);
        // The living body loses 13.5 health in 0.1 s and is neither hidden nor destroyed.
        Assert.Equal(86.5f, live.health, 1);
    }

    [Fact]
    public void IncineratorSparesKinematicAndCosmeticObjectsDeadPlayersAndLevitators()
    {
        Scene();
        GameObject kin = Make("Kin", new Vector2(0, 2), null, typeof(BoxCollider2D), typeof(Rigidbody2D));
        kin.GetComponent<Rigidbody2D>().isKinematic = true;
        GameObject cos = Make("Cos", new Vector2(2, 2), null, typeof(BoxCollider2D), typeof(Rigidbody2D));
        cos.layer = LayerMask.NameToLayer("Cosmetic");
        BodyScript deadPlayer = Body(0, 0), lev = Body(5, 0);
        deadPlayer.isPlayer = true;
        deadPlayer.isAlive = false;
        lev.gameObject.AddComponent<LevitatorScript>();
        lev.Death();
        Zone(3, 0, 12, 6, typeof(Incinerator));
        // The zone reaches from x -3 to 9 and covers all four objects.
        Run(0.1f);
        Assert.True(kin && cos);
        Assert.True(deadPlayer.gameObject.activeSelf && lev.gameObject.activeSelf);
    }

    [Fact]
    public void WaterSplashesAtItsSurfaceAndSplitsItsDamageOverTheLimbs()
    {
        MakeManagers();
        // At (-13, -2) the player is outside the water, which spans x -10 to 10. With D held, the
        // player walks into it.
        BodyScript player = MakePlayer(new Vector2(-13, -2), null).bodyScript;
        WaterScript w = Zone(0, 0, 20, 10, typeof(BuoyancyEffector2D), typeof(WaterScript)).GetComponent<WaterScript>();
        w.GetComponent<BuoyancyEffector2D>().surfaceLevel = 5;
        w.SplashObject = Make("Splash", Vector2.zero, null, typeof(ParticleSystem));
        w.damagePerSecond = 40;
        BodyScript diver = Body(-5, 7), deep = Body(5, -2);
        // The diver starts above the surface at y 5 and is driven down into it.
        Move(diver, -10);
        Engine.SetKey(KeyCode.D, true);
        Run(0.4f);
        ParticleSystem[] splashes = Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name == "Splash(Clone)").ToArray();
        // Entering the water spawns five splash clones, each with start speed 8 and a burst of 100
        // particles, but only one "Quick Audio".
        Assert.Equal(5, splashes.Length);
        Assert.Equal(8, splashes[0].main.startSpeed.constantMax, 3);
        Assert.Equal(100, splashes[0].emission.GetBurst(0).count.constant, 3);
        Assert.Equal(1, Count("Quick Audio"));
        Move(diver, 0);
        Run(1.2f);
        // Fully submerged, each body loses health from the 40 per second, split across its limbs.
        Assert.Equal(38.4f, deep.health, 1);
        Assert.Equal(57.3f, player.health, 1);
        Move(diver, 10);
        Run(0.4f);
        // Leaving the water adds no new sound, and by now every splash clone has been destroyed.
        Assert.Equal(1, Count("Quick Audio"));
        Assert.Equal(0, Count("Splash(Clone)"));
    }

    [Fact]
    public void OxygenlessAreaEmptiesTheOxygenOfATrunkOrHeadInside()
    {
        Scene();
        BodyScript trunk = Body(0, 0), head = Body(5, 0), legs = Body(10, 0);
        Zone(0, 0, 0.1f, 0.1f, typeof(OxygenlessArea));
        Zone(5, 1.3f, 0.2f, 0.2f, typeof(OxygenlessArea));
        // The three zones cover the first body's origin, the second's head at y 1.3 and the
        // third's legs at y -1.3.
        Zone(10, -1.3f, 0.1f, 0.2f, typeof(OxygenlessArea));
        Run(1);
        // Oxygen falls by 28.8 in the first second in both the trunk and head cases, while the
        // zone on the legs leaves oxygen alone.
        Assert.Equal(71.2f, trunk.oxygen, 1);
        Assert.Equal(trunk.oxygen, head.oxygen);
        Assert.Equal(100, legs.oxygen);
        Run(3);
        Assert.Equal(0, trunk.oxygen);
        // Once the oxygen reaches 0, health starts to fall.
        Assert.True(trunk.health < 96);
    }

    [Fact]
    public void FireBurnsBodiesAndLimbsNearItAndSetsThemAlight()
    {
        Scene();
        BodyScript b = Body(0, 0), headOnly = Body(10, 0);
        Fire(0, 0);
        // Placed at y 2, this fire is near only the second body's head.
        Fire(10, 2);
        Run(0.34f);
        Assert.Equal(97.3f, b.health, 1);
        Assert.Equal(98.7f, headOnly.health, 1);
        Assert.True(b.burnIntensity > 0.007f);
        FireScript[] lit = b.GetComponentsInChildren<FireScript>().Concat(headOnly.limbs[0].GetComponentsInChildren<FireScript>()).ToArray();
        // Fire is spread to three places: parts of the first body and the second body's head. None
        // of these can spread fire further, and each does 0.1 of the damage.
        Assert.Equal(3, lit.Length);
        Assert.All(lit, f => Assert.True(!f.canIgnite && f.damageMult == 0.1f));
    }

    [Fact]
    public void FireSparesTheFireImmuneBurnsOutAndGoesOutInWater()
    {
        Scene();
        BodyScript immune = Body(0, 0);
        immune.fireImmune = true;
        Fire(0, 0);
        FireScript spent = Fire(10, 0), wet = Fire(20, 0);
        spent.fuel = 0.2f;
        Make("Water", new Vector2(20, 0), null, typeof(BoxCollider2D)).tag = "Water";
        Run(0.4f);
        // The FireScript components are destroyed within 0.4 s: one has run out of fuel and the
        // other is inside a collider tagged "Water".
        Assert.True(!spent && !wet);
        // The wet fire's particles stop, and the objects themselves are gone a second later.
        Assert.False(wet.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(100, immune.health);
        Run(1);
        Assert.True(!spent.gameObject && !wet.gameObject);
    }

    [Fact]
    public void ThrownGrenadeExplodesOnContactPushingHurtingBurningCrackingAndAlerting()
    {
        Zone(0, 0, 10, 10).tag = "Wall";
        Scene();
        GameObject floor = MakeGround(new Vector2(0, -2), new Vector2(60, 1));
        GameObject g = new GameObject("Grenade", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(GrenadeScript));
        g.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        g.GetComponent<Rigidbody2D>().gravityScale = 0;
        GrenadeScript s = g.GetComponent<GrenadeScript>();
        s.startSpeed = 10;
        s.range = 4;
        s.force = 10;
        s.damage = 40;
        s.fireAmount = 4;
        s.objOnDestroy = Make("Smoke", Vector2.zero);
        Engine.AddAsset("Grenade", g);
        WeaponPreset launcher = MakeWeapon("Launcher");
        launcher.shootType = 1;
        launcher.tracerLine = g;
        BodyScript thrower = Body(-6, 0.5f, launcher);
        Make("Crate", new Vector2(-4.5f, 0.9f), null, typeof(BoxCollider2D));
        AIScript near = MakeEnemy(new Vector2(0, 0.5f), null), far = MakeEnemy(new Vector2(20, 0.5f), null);
        Run(0.1f);
        thrower.weapon.Shoot();
        GrenadeScript thrown = Object.FindObjectsOfType<GrenadeScript>().Single();
        // Steps up to 50 frames of 0.02 s and stops as soon as the grenade is destroyed.
        for (int i = 0; i < 50 && thrown; i++)
        {
            Engine.Frame(0.02f);
        }
        Assert.Equal(100, thrower.health);
        // The near enemy takes the full 40 damage and is pushed to the right.
        Assert.Equal(60, near.body.health, 0);
        Assert.True(near.body.rb.velocity.x > 5);
        Run(0.5f);
        Assert.Equal(BodyScript.RagdollState.HalfControl, near.body.controlState);
        Assert.True(near.alerted && far.alerted);
        // The near enemy's target is the position of the spawned floor crack. The far one is
        // alerted, but its target stays at its own x, 20.
        Assert.Equal(Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name == "FloorCrack(Clone)").transform.position.x, near.targetX);
        Assert.Equal(20, far.targetX);
        // The explosion's fire lands on the floor, and one background crack is left.
        Assert.NotEmpty(floor.GetComponentsInChildren<FireScript>());
        Assert.Equal(1, Count("BackgroundCrack"));
    }

    [Fact]
    public void ExplosionTakesAFifthFromTheFireImmuneAndNothingBehindGround()
    {
        Scene();
        // Only the head of the first is in range.
        BodyScript immune = Body(0, -6.1f), hidden = Body(-3, 0), open = Body(2, 0);
        immune.fireImmune = true;
        // Eight limbs, one short of the one that holds the smoke; the first is hit through a
        // limb, the second through its own collider.
        foreach (BodyScript b in new[] { immune, open })
        {
            // Doubling the list gives the eight limbs the note above describes.
            b.limbs.AddRange(b.limbs.ToArray());
        }
        // This ground piece at x -1.5 stands between the explosion at the origin and the body at x
        // -3.
        MakeGround(new Vector2(-1.5f, 0), new Vector2(0.5f, 6));
        PlayerScript.player.actTin = 10;
        ExplosionHandler.CreateExplosion(null, Vector2.zero, 5, 10, 40, 0, null);
        // The fire-immune body takes a fifth of the 40 damage, 8, so 100 - 8 = 92. The open one
        // takes the full 40, and the hidden one takes nothing.
        Assert.Equal(92, immune.health);
        Assert.Equal(100, hidden.health);
        Assert.Equal(60, open.health);
        // The player is 30 units away: no tinnitus is added, and none taken.
        Assert.Equal(10, PlayerScript.player.actTin);
    }
}
