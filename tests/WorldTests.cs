/*
 * Tests world objects such as glass, crate spawners, belts, distance unloading, snow, grass,
 * parallax and trigger markers by placing them in code and running frames. Small helpers create
 * box colliders, rigidbodies without gravity and prefabs registered with the engine under "Test/"
 * names. The results are checked through names, counts, child objects and component state. Many
 * tests call `Scene()` first so that the managers and a player at the origin exist for the scripts
 * that need them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Xunit;
using static LevelBuilder;
using Object = UnityEngine.Object;

public class WorldTests : SceneTest
{
    /// <summary>
    /// Places a named object with a box collider of size w×h at (x, y), optionally on the Ground
    /// layer.
    /// </summary>
    static GameObject Box(string name, float x, float y, float w, float h, bool ground = false, params Type[] types)
    {
        GameObject g = Make(name, new Vector2(x, y), null, types);
        g.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        if (ground)
        {
            g.layer = LayerMask.NameToLayer("Ground");
        }
        return g;
    }

    /// <summary>
    /// Gravity is turned off so that a body stays where it was placed unless something moves it.
    /// </summary>
    static Rigidbody2D Rb(GameObject g, bool kinematic = false)
    {
        Rigidbody2D rb = g.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        rb.isKinematic = kinematic;
        return rb;
    }

    /// <summary>
    /// Registers the object under "Test/" plus its name so that scripts can instantiate it as a
    /// prefab.
    /// </summary>
    static GameObject Asset(string name, params Type[] types)
    {
        GameObject g = new GameObject(name, types);
        Engine.AddAsset("Test/" + name, g);
        return g;
    }

    /// <summary>
    /// Counts objects by name; NaN, the default for `x`, counts them at any position, and any other
    /// value requires an exact x match.
    /// </summary>
    static int Count(string name, float x = float.NaN)
    {
        return Object.FindObjectsOfType<Transform>().Count(t => t.name == name && (float.IsNaN(x) || t.position.x == x));
    }

    static bool Has(Component c, string child)
    {
        // Looks only at direct children, not deeper descendants.
        return c.transform.Cast<Transform>().Any(t => t.name == child);
    }

    static PlayerScript Scene()
    {
        MakeManagers();
        return MakePlayer(Vector2.zero, null);
    }

    [Fact]
    public void GlassTakesABulletAndShattersInFire()
    {
        Scene();
        GlassScript glass = Box("Glass", 5, 0.4f, 0.2f, 3, false, typeof(SpriteRenderer)).AddComponent<GlassScript>();
        glass.health = 40;
        glass.particleToSpawn = Asset("Shards");
        // Aims at (5, 1.4), one unit above the pane's centre at y 0.4, then waits so the aim
        // settles before firing.
        Engine.SetMousePosition(ToScreen(new Vector2(5, 1.4f)));
        Run(0.5f);
        Engine.SetMouseButton(0, true);
        Run(0.02f);
        // One shot takes health from 40 to 10.
        Assert.Equal(10, glass.health, 3);
        // The mark sits at the hit's height, about 1 above the pane's centre.
        Assert.Equal(1, glass.transform.GetChild(0).localPosition.y, 0);
        // Fire with 10 fuel next to the pane destroys it within 3.5 s and leaves a single shard
        // burst.
        Object.Instantiate(Resources.Load<GameObject>("Spawnables/FireParticle"), new Vector2(5, 0), Quaternion.identity).GetComponent<FireScript>().fuel = 10;
        Run(3.5f);
        Assert.False(glass);
        Assert.Equal(1, Count("Shards(Clone)"));
    }

    static MiniCrateSpawner Spawner(float x, GameObject prefab)
    {
        MiniCrateSpawner s = Make("Spawner", new Vector2(x, 0), null, typeof(SpriteRenderer)).AddComponent<MiniCrateSpawner>();
        s.spawnCool = 1;
        s.spawnPrefab = prefab;
        return s;
    }

    [Fact]
    public void SpawnerDropsACrateEachCycleAndACrateBreaksUnderDamage()
    {
        Scene();
        GameObject prefab = Asset("Crate", typeof(BoxCollider2D), typeof(CrateScript));
        Spawner(5, prefab);
        // With a one-second cooldown, 2.1 s produces three crates.
        Run(2.1f);
        CrateScript[] crates = Object.FindObjectsOfType<CrateScript>();
        Assert.Equal(3, crates.Length);
        // One hit of 6 leaves the crate standing; three hits totalling 18 destroy it, leaving two
        // crates.
        crates[0].SendMessage("Damage", 6f);
        Run(0.02f);
        Assert.True(crates[0]);
        crates[0].SendMessage("Damage", 6f);
        crates[0].SendMessage("Damage", 6f);
        Run(0.02f);
        Assert.False(crates[0]);
        Assert.Equal(2, Object.FindObjectsOfType<CrateScript>().Length);
    }

    // Only the spawner's own Ground collider may overlap it, and a hidden one spawns nothing
    [Fact]
    public void SpawnerWithGroundNearOrHiddenSpawnsNothing()
    {
        GameObject prefab = Asset("Crate", typeof(CrateScript));
        // The spawner at 0 is blocked by ground 0.6 away, the spawner at 5 only overlaps its own
        // ground collider and still spawns, and the hidden spawner at 10 spawns nothing.
        Spawner(0, prefab);
        Box("Ground", 0.6f, 0, 0.5f, 0.5f, true);
        Spawner(5, prefab).gameObject.AddComponent<BoxCollider2D>().gameObject.layer = LayerMask.NameToLayer("Ground");
        Spawner(10, prefab).GetComponent<SpriteRenderer>().enabled = false;
        Run(1.5f);
        Assert.Equal(2, Count("Crate(Clone)"));
        // Both crates produced in 1.5 s come from the spawner at x = 5.
        Assert.Equal(2, Count("Crate(Clone)", 5));
    }

    // In the engine the belt's velocity carries what touches it (the stand-in has no friction)
    [Fact]
    public void BeltMovesAtItsSpeedButStaysInPlace()
    {
        GameObject conveyor = Make("Conveyor", new Vector2(3, 1));
        GameObject belt = Make("Belt", new Vector2(0, -1), conveyor.transform, typeof(BoxCollider2D));
        // The belt is kinematic, so only its own script sets its velocity.
        Rigidbody2D rb = Rb(belt, true);
        belt.AddComponent<MovingBelt>().speed = new Vector2(2, 0);
        Run(1);
        Assert.Equal(new Vector2(2, 0), rb.velocity);
        // The world position stays at the conveyor's (3, 1) plus the local (0, -1).
        Assert.Equal(new Vector3(3, 0, 0), belt.transform.position);
    }

    /// <summary>
    /// Builds a crate with frozen rotation so the test can check that its own constraint comes back
    /// after unloading.
    /// </summary>
    static Rigidbody2D Unloaded(float x)
    {
        GameObject g = Make("Crate", new Vector2(x, 0), null, typeof(SpriteRenderer), typeof(CrateScript));
        Rigidbody2D rb = Rb(g);
        rb.freezeRotation = true;
        g.AddComponent<ObjectUnloader>();
        return rb;
    }

    // Past 40 units an object stops and hides, past 60 it also freezes; its own constraints come back
    [Fact]
    public void FarObjectsStopHideAndFreezeThenComeBack()
    {
        Scene();
        // With the player at the origin, 70 lies past the freeze distance and 50 lies only past
        // the hide distance.
        Rigidbody2D far = Unloaded(70), mid = Unloaded(50);
        Run(0.02f);
        foreach (Rigidbody2D rb in new[] { far, mid })
        {
            Assert.False(rb.simulated);
            Assert.False(rb.GetComponent<SpriteRenderer>().enabled);
            Assert.False(rb.GetComponent<CrateScript>().enabled);
        }
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, far.constraints);
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, mid.constraints);
        // Both objects are brought within 10 units, and 6 s gives the unloader time to restore
        // them.
        far.transform.position = new Vector2(10, 0);
        mid.transform.position = new Vector2(-10, 0);
        Run(6);
        foreach (Rigidbody2D rb in new[] { far, mid })
        {
            Assert.True(rb.simulated);
            Assert.True(rb.GetComponent<SpriteRenderer>().enabled);
            Assert.True(rb.GetComponent<CrateScript>().enabled);
            Assert.Equal(RigidbodyConstraints2D.FreezeRotation, rb.constraints);
        }
    }

    /// <summary>
    /// Builds a rock that can be snowed on, optionally with its own Ground collider.
    /// </summary>
    static SnowyObject Snowy(float x, bool ground = false)
    {
        GameObject g = Make("Rock", new Vector2(x, 0), null, typeof(SpriteRenderer));
        if (ground)
        {
            g.AddComponent<BoxCollider2D>();
            g.layer = LayerMask.NameToLayer("Ground");
        }
        return g.AddComponent<SnowyObject>();
    }

    [Fact]
    public void SnowifierSnowsOnOpenObjectsOnly()
    {
        Scene();
        Transform open = Snowy(0).transform, covered = Snowy(5).transform;
        // A ground roof high above x = 5 covers the second rock but not the first.
        Box("Roof", 5, 20, 4, 1, true);
        Make("Snowifier", Vector2.zero, null, typeof(Snowifier));
        Run(0.1f);
        Assert.True(Has(open, "Snow"));
        Assert.False(Has(covered, "Snow"));
        // Each `SnowyObject` component removes itself after being processed, whether or not it
        // added snow.
        Assert.False(covered.GetComponent<SnowyObject>());
        Assert.False(open.GetComponent<SnowyObject>());
    }

    // Low intensity, a moving body above, and the object's own collider
    [Fact]
    public void SnowyObjectSnowsOnlyInSnowAndIgnoresMovingBodiesAndItself()
    {
        Scene();
        // At the default snow intensity this rock removes its component without adding snow.
        Transform calm = Snowy(-5).transform;
        Run(0.02f);
        Assert.False(calm.GetComponent<SnowyObject>());
        Assert.False(Has(calm, "Snow"));
        GameManager.main.snowIntensity = 0.5f;
        SnowyObject under = Snowy(0), self = Snowy(5, true);
        // A dynamic ground box above the rock does not count as cover.
        Rb(Box("Falling", 0, 10, 2, 1, true));
        Run(0.02f);
        Assert.True(Has(under, "Snow"));
        Assert.True(Has(self, "Snow"));
    }

    [Fact]
    public void GrassLeansAwayFromAPassingBodyThenSettles()
    {
        Scene();
        Transform grass = Make("Grass", new Vector2(10, 0), null, typeof(SpriteRenderer), typeof(GrassScript)).transform;
        // The runner starts 1.5 units to the left and moves right at 10 units per second, passing
        // the grass.
        Rb(Box("Runner", 8.5f, 0, 0.5f, 0.5f)).velocity = new Vector2(10, 0);
        Run(0.4f);
        // Mid-pass the grass tilts between -10 and -30 degrees; ten seconds later it is back
        // within one degree of upright.
        Assert.InRange(Mathf.DeltaAngle(0, grass.eulerAngles.z), -30, -10);
        Run(10);
        Assert.InRange(Mathf.DeltaAngle(0, grass.eulerAngles.z), -1, 1);
    }

    [Fact]
    public void ParallaxLayerSitsBetweenOriginAndCamera()
    {
        Camera cam = Make("Cam", new Vector2(10, 4), null, typeof(Camera)).GetComponent<Camera>();
        cam.tag = "MainCamera";
        Parallax p = Make("Hills", Vector2.zero, null, typeof(Parallax)).GetComponent<Parallax>();
        p.OriginToCameraAmount = 0.5f;
        p.offset = new Vector2(1, 1);
        Run(0.02f);
        // Half of the camera position (10, 4) plus the offset (1, 1) gives (6, 3); z stays 0.
        Assert.Equal(new Vector3(6, 3, 0), p.transform.position);
        cam.transform.position = new Vector3(-4, 2, -10);
        Run(0.02f);
        // With the camera at (-4, 2): (-2, 1) + (1, 1) = (-1, 2), and the camera's z is ignored.
        Assert.Equal(new Vector3(-1, 2, 0), p.transform.position);
    }

    [Fact]
    public void PixelCamFixSetsAQuarterOfTheScreenAsReference()
    {
        PixelPerfectCamera cam = Make("Cam", Vector2.zero, null, typeof(PixelPerfectCamera), typeof(PixelCamFix)).GetComponent<PixelPerfectCamera>();
        Run(0.02f);
        // Expects a reference resolution of 480×270.
        Assert.Equal((480, 270), (cam.refResolutionX, cam.refResolutionY));
    }

    // Dynamic bodies are ignored after the first contact, kinematic and static ones are not
    [Fact]
    public void TailPartStopsTouchingDynamicBodiesOnly()
    {
        // The tail, the dynamic crate, the kinematic lift and the static wall all overlap at the
        // start.
        Collider2D tail = Box("Tail", 0, 0, 1, 1, false, typeof(TailPart)).GetComponent<Collider2D>();
        Rb(tail.gameObject);
        GameObject dyn = Box("Crate", 0.5f, 0, 1, 1), kin = Box("Lift", -0.5f, 0, 1, 1), wall = Box("Wall", 0, 0.5f, 1, 1);
        Rb(dyn);
        Rb(kin, true);
        Run(0.1f);
        Collider2D[] contacts = new Collider2D[4];
        int n = tail.GetContacts(contacts);
        // Only the lift and the wall remain in contact; names are sorted so that contact order
        // does not matter.
        Assert.Equal(new[] { kin, wall }.OrderBy(g => g.name), contacts.Take(n).Select(c => c.gameObject).OrderBy(g => g.name));
    }

    [Fact]
    public void JointBreakPlaysTheSoundWhereTheObjectStands()
    {
        Scene();
        GameObject chain = Make("Chain", new Vector2(2, 3), null, typeof(HingeJoint2D), typeof(SoundOnJointBreak));
        chain.GetComponent<SoundOnJointBreak>().clip = Resources.Load<AudioClip>("Sounds/chainBreak");
        Run(0.02f);
        // Sends the joint-break message directly instead of breaking the joint physically.
        chain.SendMessage("OnJointBreak2D", chain.GetComponent<HingeJoint2D>());
        // The sound plays on one temporary source named "Quick Audio", placed at the chain's
        // position.
        AudioSource s = Object.FindObjectsOfType<AudioSource>().Single(a => a.name == "Quick Audio");
        Assert.True(s.isPlaying);
        Assert.Equal(new Vector2(2, 3), (Vector2)s.transform.position);
    }

    [Fact]
    public void MarkersActOnTheBodyUnderThemAndRemoveThemselves()
    {
        Scene();
        WeaponPreset rifle = MakeWeapon("Rifle");
        // Slot 2 is the index where the given weapon is expected in the enemy's weapon array.
        rifle.slot = 2;
        rifle.powerLevel = 5;
        Engine.AddAsset("Weapons/Rifle", rifle);
        AIScript a = MakeEnemy(new Vector2(30, 0), null, true), b = MakeEnemy(new Vector2(35, 0), null, true);
        // Markers at x = 30 act on enemy a, and markers at x = 35 act on enemy b.
        Make("Follow", new Vector2(30, 0)).AddComponent<MakeFollower>();
        Make("Turn", new Vector2(35, 0)).AddComponent<TurnAround>();
        EnemyWeaponChanger give = Make("Give", new Vector2(30, 0)).AddComponent<EnemyWeaponChanger>();
        give.giveWeapon = true;
        give.wepName = "Rifle";
        // A changer left with its default settings strips the enemy's weapons.
        Make("Strip", new Vector2(35, 0), null, typeof(EnemyWeaponChanger));
        Run(0.1f);
        BodyScript ab = a.GetComponentInChildren<BodyScript>(), bb = b.GetComponentInChildren<BodyScript>();
        Assert.True(a.followPlayer);
        // Enemy a now follows the player and holds the rifle in slot 2 with a full magazine.
        Assert.Equal(new WeaponPreset[] { null, null, rifle }, ab.weapons);
        Assert.Same(rifle, ab.weapon.stats);
        Assert.Equal(rifle.magSize, ab.weapon.ammo);
        // Enemy b is turned to face left, unarmed, marked to start unarmed, and has every weapon
        // slot empty.
        Assert.False(bb.isRight);
        Assert.True(bb.unarmed);
        Assert.True(b.startUnarmed);
        Assert.All(bb.weapons, Assert.Null);
        // Every marker has destroyed itself after acting.
        Assert.All(new[] { "Follow", "Turn", "Give", "Strip" }, n => Assert.Equal(0, Count(n)));
    }
}
