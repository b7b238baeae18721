/*
 * Scene tests for characters, enemies and their add-on behaviours. Player makes managers, a wide
 * ground strip and a player with 1000 health; Body makes a bare body on a given team; each test
 * then attaches components, drives time and input with Run, Engine.Frame and Press, and checks the
 * reported state. The tests cover Velvet spit, a drone, a drivable vehicle, a limb joint, water
 * and stamina effects, faces, the suspicion bar, kill bookkeeping, enemy aiming and the player's
 * controls.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelBuilder;

public class CharacterTests : SceneTest
{
    /// <summary>
    /// Health is raised to 1000 so the player outlasts the fights; tests that want the player out
    /// of the way pass an x such as 20 or 40.
    /// </summary>
    static PlayerScript Player(float x = 0)
    {
        MakeManagers();
        MakeGround(new Vector2(0, -2), new Vector2(60, 1.5f));
        PlayerScript p = MakePlayer(new Vector2(x, 0), null);
        p.bodyScript.maxHealth = p.bodyScript.health = 1000;
        return p;
    }

    /// <summary>
    /// Kept inactive while MakeBody builds on it, so Unity runs the new components' Awake and
    /// OnEnable only on activation, after setup.
    /// </summary>
    static BodyScript Body(Vector2 pos, string team)
    {
        GameObject h = Make("H", pos);
        h.SetActive(false);
        BodyScript b = MakeBody(h, team, null);
        h.SetActive(true);
        return b;
    }

    static void Near(Vector2 a, Vector2 b) => Assert.True(Vector2.Distance(a, b) < 0.05f, a + " " + b);

    static Sprite Spr(string n) => Resources.Load<Sprite>(n);

    /// <summary>
    /// Holds the key for t seconds, then releases it and runs one frame so the release lands before
    /// the next step.
    /// </summary>
    static void Press(KeyCode k, float t = 0.1f)
    {
        Engine.SetKey(k, true);
        Run(t);
        Engine.SetKey(k, false);
        Engine.Frame(0.02f);
    }

    static bool Shows(Component c, Sprite s) => c.GetComponentsInChildren<SpriteRenderer>().Any(r => r.sprite == s);

    /// <summary>
    /// Adds a face, a spit prefab registered as the asset "Spit" and a VelvetScript that spawns it,
    /// and returns the prefab's WebScript so its sprites can be compared.
    /// </summary>
    static WebScript Velvet(BodyScript b)
    {
        FacialExpression f = b.gameObject.AddComponent<FacialExpression>();
        f.head = b.headTransform.GetComponent<SpriteRenderer>();
        f.ai = b.GetComponentInParent<AIScript>();
        GameObject g = new GameObject("Spit", typeof(SpriteRenderer));
        WebScript w = g.AddComponent<WebScript>();
        w.speed = 25;
        w.groundSprite = Spr("ground");
        w.bodySprite = Spr("body");
        Engine.AddAsset("Spit", g);
        b.gameObject.AddComponent<VelvetScript>().spawnPrefab = g;
        return w;
    }

    [Fact]
    public void FightingVelvetSpitsPastItsTeamAndSlowsThePlayer()
    {
        PlayerScript p = Player();
        AIScript ai = MakeEnemy(new Vector2(6, 0), null);
        ai.startUnarmed = true;
        // The enemy's teammate stands between it and the player; the spit must slow and hurt the
        // player and leave the teammate untouched.
        BodyScript mate = Body(new Vector2(3, 0), "enemies");
        Run(0.1f);
        WebScript w = Velvet(ai.body);
        Run(1.2f);
        Assert.True(p.bodyScript.temporarySlowdown > 1 && p.bodyScript.health < 1000);
        Assert.True(Shows(p.bodyScript, w.bodySprite));
        Assert.Equal(0, mate.temporarySlowdown);
        Assert.False(Shows(mate, w.bodySprite));
    }

    [Fact]
    public void PlayerSpitOnKeySticksToTheGroundOncePerCooldown()
    {
        PlayerScript p = Player();
        WebScript w = Velvet(p.bodyScript);
        // A full second of held Control must leave exactly one splat, on the ground's top: centre
        // y −2 plus half of the 1.5 height gives −1.25.
        Engine.SetMousePosition(ToScreen(new Vector2(2, -1.5f)));
        Engine.SetKey(KeyCode.LeftControl, true);
        Run(1);
        GameObject ground = GameObject.FindGameObjectsWithTag("Ground")[0];
        SpriteRenderer[] splats = ground.GetComponentsInChildren<SpriteRenderer>().Where(r => r.sprite == w.groundSprite).ToArray();
        Assert.Single(splats);
        Assert.Equal(-1.25f, splats[0].transform.position.y, 2);
        Assert.Empty(Object.FindObjectsOfType<WebScript>());
        Assert.Equal(1000, p.bodyScript.health, 0);
    }

    [Fact]
    public void DroneHoversChasesAnotherTeamAndBreaks()
    {
        PlayerScript p = Player(40);
        // This badguys body starts within sightRange, yet the drone must hold its hover at (0, 4);
        // it moves only once the player comes to x 6.
        Body(new Vector2(2, 0), "badguys");
        GameObject dg = Make("Drone", new Vector2(0, 4), null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AudioSource));
        DroneScript d = dg.AddComponent<DroneScript>();
        d.forceMult = 10;
        d.sightRange = 10;
        d.health = 40;
        d.deadSprite = Spr("dead");
        d.deactiveOnDeath = new[] { Make("Light", Vector2.zero, d.transform) };
        Run(1);
        Near(new Vector2(0, 4), (Vector2)d.transform.position);
        // Falling at 10 onto ground whose top is at y 3 (2.5 plus half of 1) must cost 7 to 10 of
        // its 40 health.
        GameObject g = MakeGround(new Vector2(0, 2.5f), new Vector2(4, 1));
        d.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -10);
        Run(0.1f);
        Assert.InRange(d.health, 30, 33);
        g.SetActive(false);
        p.transform.position = new Vector3(6, 0);
        Run(2);
        Assert.True(d.transform.position.x > 2);
        // 40, less 7 to 10 from the crash, less 20, leaves about 10 to 13, so it survives.
        d.Damage(20);
        Assert.True(d);
        // A hard crash that takes the rest of its health breaks it.
        MakeGround(d.transform.position + Vector3.down * 1.5f, new Vector2(4, 1));
        d.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -20);
        Run(0.1f);
        // The DroneScript is gone while its GameObject stays, as the renderer on dg must then show
        // the dead sprite.
        Assert.False(d || d.deactiveOnDeath[0].activeSelf);
        Assert.Same(d.deadSprite, dg.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void PlayerDrivesBrakesCrashesOutAndTheVehicleSmokesAndExplodes()
    {
        PlayerScript p = Player();
        BodyScript b = p.bodyScript;
        GameObject car = Make("Car", new Vector2(2, 0));
        // Inactive until wired, so the car's components start with every part and setting in
        // place.
        car.SetActive(false);
        VehicleBase v = car.AddComponent<VehicleBase>();
        VehiclePart Part(string n, Vector2 pos)
        {
            GameObject g = Make(n, pos, car.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
            g.GetComponent<Rigidbody2D>().gravityScale = 0;
            return g.AddComponent<VehiclePart>();
        }
        ParticleSystem Smoke()
        {
            ParticleSystem ps = Make("Smoke", Vector2.zero, car.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            // Stopped at once because a new system plays from creation; each smoke waits for its
            // health threshold.
            ps.Stop();
            return ps;
        }
        v.mainPart = Part("Main", Vector2.zero);
        v.wheels = new[] { Part("Wheel", new Vector2(0.5f, -0.5f)) };
        v.wheels[0].isWheel = true;
        v.engineSound = car.AddComponent<AudioSource>();
        v.brakeSound = car.AddComponent<AudioSource>();
        v.seatPos = Make("Seat", new Vector2(0, 0.5f), car.transform).transform;
        v.miniSmoke = Smoke();
        v.bigSmoke = Smoke();
        v.fireSmoke = Smoke();
        v.objOnExplode = Resources.Load<GameObject>("Wreck");
        v.wheelAccel = 10;
        v.maxSpeed = v.wheelHighSpeedTresh = 1000;
        v.impactDamageMult = 1;
        v.engineVolActive = 1;
        car.SetActive(true);
        // F seats the player at the car's (2, 0) plus the seat's (0, 0.5), giving (2, 0.5).
        Press(KeyCode.F);
        Assert.True(b.inVehicle && v.occupant == b);
        Near(new Vector2(2, 0.5f), (Vector2)b.transform.position);
        Rigidbody2D wheel = v.wheels[0].rb;
        Engine.SetKey(KeyCode.D, true);
        Run(0.5f);
        Engine.SetKey(KeyCode.D, false);
        Assert.True(wheel.angularVelocity < -100 && v.engineSound.volume > 0.9f);
        Engine.SetKey(KeyCode.S, true);
        Run(0.1f);
        Assert.InRange(wheel.angularVelocity, -1, 0);
        Engine.SetKey(KeyCode.S, false);
        // A downward hit at 40 with impactDamageMult 1 must leave the vehicle at 460 and the main
        // part at 260, throw the driver out hurt at speed 10, and start no smoke.
        v.mainPart.rb.velocity = new Vector2(0, -40);
        Engine.Frame(0.02f);
        Assert.Equal(460, v.health, 0);
        Assert.Equal(260, v.mainPart.health, 0);
        Assert.False(b.inVehicle || v.occupant);
        Assert.True(b.health < 1000);
        Assert.Equal(10, b.rb.velocity.magnitude, 1);
        Assert.False(v.miniSmoke.isPlaying);
        // Each lower threshold starts its own smoke, and by the fire threshold of 50 the light
        // smoke has stopped again.
        foreach (var (hp, smoke) in new[] { (200, v.miniSmoke), (100, v.bigSmoke), (50, v.fireSmoke) })
        {
            v.health = hp;
            Run(0.1f);
            Assert.True(smoke.isPlaying);
        }
        Assert.False(v.miniSmoke.isPlaying);
        v.health = -150;
        Run(0.1f);
        Assert.All(v.parts, x => Assert.True(x.health < 0));
        Assert.Equal(0.25f, v.wheels[0].GetComponent<SpriteRenderer>().color.g);
    }

    [Fact]
    public void CustJointKeepsTheLimbOnItsConnectionAndMirrorsWithTheBody()
    {
        Player(20);
        BodyScript b = Body(new Vector2(0, 0), "x");
        GameObject limb = Make("Tail", new Vector2(-1, 0));
        limb.SetActive(false);
        Make("Seg", Vector2.zero, limb.transform, typeof(HingeJoint2D));
        CustJoint j = limb.AddComponent<CustJoint>();
        j.transConnect = j.scaleObj = b.transform;
        j.updateSpeed = 10;
        limb.SetActive(true);
        Run(0.1f);
        // The limb keeps its −1 offset, reaching (2, 2) when the body moves to (3, 2); after
        // SwitchDir(false) the offset mirrors to +1, giving (4, 2), with the segment flipped to y
        // scale −1 and the limb turned about 180°.
        b.transform.position = new Vector3(3, 2);
        Run(1);
        Near(new Vector2(2, 2), (Vector2)limb.transform.position);
        b.SwitchDir(false);
        Run(1);
        Near(new Vector2(4, 2), (Vector2)limb.transform.position);
        Assert.Equal(-1, limb.transform.GetChild(0).localScale.y);
        Assert.InRange(limb.transform.eulerAngles.z, 170, 190);
    }

    [Fact]
    public void SharkIsStrongerInWaterAndIckeRagesAsStaminaFalls()
    {
        Player(-3);
        BodyScript shark = Body(Vector2.zero, "x"), icke = Body(new Vector2(3, 0), "x");
        shark.gameObject.AddComponent<SharkEnemy>();
        icke.gameObject.AddComponent<IckeRageScript>();
        GameObject water = Make("Water", Vector2.zero, null, typeof(BoxCollider2D));
        water.tag = "Water";
        Run(0.2f);
        Assert.True(shark.isInWater);
        Assert.Equal((400f, 4f, 1.7f, 30f), (shark.runForce, shark.healthRegen, shark.aimSpeedMult, shark.oxygen));
        // Icke's stamina is zeroed in the same frame the water goes; 0.04 s later the shark is
        // back to 50, 1 and 1, and Icke runs near 13.45 with reloadSpeedMult near 2.15, then is
        // back to 7 after five seconds.
        water.SetActive(false);
        icke.stamina = 0;
        Run(0.04f);
        Assert.Equal((50f, 1f, 1f), (shark.runForce, shark.healthRegen, shark.aimSpeedMult));
        Assert.InRange(icke.maxSpeed, 13.4f, 13.5f);
        Assert.InRange(icke.reloadSpeedMult, 2.1f, 2.2f);
        Run(5);
        Assert.Equal((7f, 1f), (icke.maxSpeed, icke.aimSpeedMult));
    }

    [Fact]
    public void FaceFollowsTheBodyAndAiState()
    {
        Player(20);
        AIScript ai = MakeEnemy(Vector2.zero, null);
        Run(0.1f);
        BodyScript b = ai.body;
        FacialExpression f = b.gameObject.AddComponent<FacialExpression>();
        f.ai = ai;
        f.head = b.headTransform.GetComponent<SpriteRenderer>();
        string[] names = { "normal", "alert", "fight", "worried", "half", "sad", "dead", "special" };
        Sprite[] s = names.Select(Spr).ToArray();
        (f.normalFace, f.alertFace, f.fightFace, f.worriedFace, f.halfClosedFace, f.sadFace, f.deadFace, f.specialSprite) = (s[0], s[1], s[2], s[3], s[4], s[5], s[6], s[7]);
        // The steps are never undone, so each expected face shows that the newly added condition
        // outranks all earlier ones, up to the special sprite overriding even death.
        System.Action[] steps =
        {
            () => { },
            () => ai.alerted = true,
            () => ai.timeSinceLastSeen = 0,
            () => b.stamina = 10,
            () => b.temporarySlowdown = 1,
            () => b.shockTime = 2,
            () => b.Death(),
            () => f.specialSpriteTime = 1,
        };
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i]();
            Engine.Frame(0.02f);
            Assert.Equal(names[i], f.head.sprite.name);
        }
    }

    [Fact]
    public void SuspicionBarFillsAboveTheHeadThenFadesWhenAlerted()
    {
        Player();
        AIScript ai = MakeEnemy(new Vector2(8, 0), null);
        ai.gameObject.AddComponent<SusnessShow>();
        Run(0.4f);
        // Bars are found by their SusBar prefix and sorted by name: the first must sit one unit
        // above the head, while the second's x scale trails susness by at most 0.1 and equals its
        // alpha.
        SpriteRenderer[] bars = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.gameObject.name.StartsWith("SusBar")).OrderBy(r => r.gameObject.name).ToArray();
        Assert.InRange(ai.susness, 0.2f, 0.9f);
        Assert.InRange(bars[1].transform.localScale.x, ai.susness - 0.1f, ai.susness);
        Assert.Equal(bars[1].color.a, bars[1].transform.localScale.x, 3);
        Near(ai.body.headTransform.position + Vector3.up, bars[0].transform.position);
        Run(2);
        Assert.True(ai.alerted);
        Assert.Equal(1, bars[1].transform.localScale.x);
        Assert.True(bars[1].color.a < 0.05f);
    }

    [Fact]
    public void DamageKillsOnceCountsOnceAndAKnockedBodyStandsUpAgain()
    {
        PlayerScript p = Player();
        BodyScript e = MakeEnemy(new Vector2(30, 0), null).GetComponentInChildren<BodyScript>();
        MakeEnemy(new Vector2(-30, 0), null);
        MissionManager m = MakeMission();
        Run(5.2f, 0.1f);
        ScreenFXManager fx = ScreenFXManager.main;
        (e.stamina, e.health) = (0, 15);
        // With stamina 0 and health 15 set just above, this hit knocks the body to HalfControl;
        // health 60 lets it move again within 0.1 s.
        e.Damaged();
        Run(1);
        Assert.Equal(BodyScript.RagdollState.HalfControl, e.controlState);
        e.health = 60;
        Run(0.1f);
        Assert.True(e.CanMove());
        float c = fx.contrastAmount;
        // Several Damaged calls and an extra Death at zero health must count one kill out of the
        // two enemies made and add 60 contrast once; health then stays 0.
        e.health = 0;
        e.Damaged();
        e.Damaged(true);
        e.Death();
        Assert.Equal((1, "Enemies: 1/2", c + 60), (m.killAmount, m.killsText.text, fx.contrastAmount));
        Assert.False(e.IsConsc());
        Run(1);
        Assert.Equal(0, e.health);
        c = fx.contrastAmount;
        // The player's death, reported twice, adds 80 contrast once, leaves the kill count alone
        // and brings time almost to a halt.
        p.bodyScript.health = -1;
        p.bodyScript.Damaged();
        p.bodyScript.Damaged();
        Assert.Equal((1, c + 80), (m.killAmount, fx.contrastAmount));
        Run(1);
        Assert.True(Time.timeScale < 0.1f);
    }

    [Fact]
    public void EnemyGrowsSuspiciousThenAimsShootsAndReloads()
    {
        PlayerScript p = Player();
        // Only the first enemy is armed; the one on the other side must never gain suspicion.
        AIScript ai = MakeEnemy(new Vector2(8, 0), MakeWeapon("Rifle", 10, 3)), away = MakeEnemy(new Vector2(-8, 0), null);
        Run(0.3f);
        Assert.InRange(ai.susness, 0.1f, 0.9f);
        Assert.False(ai.alerted || ai.isFighting);
        Run(0.8f);
        Assert.True(ai.alerted && ai.isFighting && ai.seesPlayer);
        Assert.Same(p.bodyScript, ai.targetBody);
        WeaponScript w = ai.body.weapon;
        Run(0.3f);
        // The test takes −right as the barrel direction, which must point within 5° of the player.
        Assert.True(Vector2.Angle(-w.transform.right, p.bodyScript.transform.position - w.transform.position) < 5);
        Run(3);
        Assert.True(p.bodyScript.health < 990);
        Assert.True(ai.body.ammoAmount[1] < 90);
        Assert.Equal(0, away.susness);
    }

    [Fact]
    public void PlayerKeysMoveAimFireReloadPickUpAndSlowTime()
    {
        PlayerScript p = Player();
        BodyScript b = p.bodyScript;
        WeaponScript w = b.weapon;
        WeaponPreset rifle = MakeWeapon("Rifle", 10, 8);
        GameObject g = new GameObject("Drop", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
        g.GetComponent<Rigidbody2D>().gravityScale = 0;
        g.AddComponent<DroppedWeapon>().ChangeWeapon(rifle, 4);
        Engine.SetMousePosition(ToScreen(new Vector2(-5, 3)));
        Engine.Frame(0.02f);
        Near(new Vector2(-5, 3), b.targetLookPos);
        Engine.SetKey(KeyCode.A, true);
        Run(0.5f);
        Engine.SetKey(KeyCode.A, false);
        Assert.Equal(BodyScript.EntityState.MoveLeft, b.CurrentState);
        Assert.True(b.rb.velocity.x < -2 && !b.isRight);
        Engine.SetMouseButton(0, true);
        Run(0.5f);
        Engine.SetMouseButton(0, false);
        Assert.Equal(5, w.ammo);
        Press(KeyCode.R);
        Assert.True(w.isReloading);
        Run(1);
        Assert.Equal(6, w.ammo);
        // Standing on the drop, E swaps weapons: the player holds the rifle and the drop carries
        // the pistol.
        g.transform.position = b.transform.position;
        Press(KeyCode.E);
        Assert.Equal((rifle, "Rifle", "Pistol"), (w.stats, p.weaponText.text, g.GetComponent<DroppedWeapon>().stats.name));
        // With 5 in the bar, Shift toggles slow motion; a second of it must push timeScale under
        // 0.6 and drain the bar below 4.
        p.slowmoBar = 5;
        Press(KeyCode.LeftShift);
        Assert.True(p.inSlowmo);
        Run(1);
        Assert.True(Time.timeScale < 0.6f && p.slowmoBar < 4);
        Press(KeyCode.LeftShift);
        Assert.False(p.inSlowmo);
    }
}
