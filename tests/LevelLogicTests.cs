/*
 * Checks the id-driven level logic. Send broadcasts Activate(id) to every object tagged
 * "Activateable", and each trigger, door, weather changer, special trigger and teleport zone must
 * react only to its own id. Add tags each new component's object so that Send reaches it. Probe
 * records every id it receives, so relays can be seen, including the broadcast ids. Tests run time
 * with Run and assert on relays, positions, sounds, gravity, weather and mission state, and the
 * last test sends an id nobody owns to show nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LevelBuilder;
using St = BodyScript.RagdollState;

public class LevelLogicTests : SceneTest
{
    /// <summary>
    /// Records every id it is sent, in order, including broadcasts meant for other objects.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public List<int> ids = new List<int>();

        public void Activate(int id)
        {
            ids.Add(id);
        }
    }

    // What a trigger or button does with an id.
    static void Send(int id)
    {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Activateable"))
        {
            g.SendMessage("Activate", id, SendMessageOptions.DontRequireReceiver);
        }
    }

    static T Add<T>(Vector2 pos = default) where T : Component
    {
        GameObject g = Make(typeof(T).Name, pos);
        g.tag = "Activateable";
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Builds a door with id 1 moving at the given speed between y1 and y2. It has a kinematic
    /// body, a looping DoorLoop sound and DoorEnd as its end sound, and it starts following the
    /// first point.
    /// </summary>
    static DoorScript Door(float speed, float y1, float y2)
    {
        DoorScript d = Add<DoorScript>();
        d.GetComponent<Rigidbody2D>().isKinematic = true;
        d.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/DoorLoop");
        d.GetComponent<AudioSource>().loop = true;
        d.point1 = Make("P1", new Vector2(0, y1)).transform;
        d.point2 = Make("P2", new Vector2(0, y2)).transform;
        d.followingFirstPoint = true;
        d.speed = speed;
        d.id = 1;
        d.endSound = Resources.Load<AudioClip>("Sounds/DoorEnd");
        return d;
    }

    static SpecialTrigger Special(int id, int action, float number, string text)
    {
        SpecialTrigger s = Add<SpecialTrigger>();
        s.id = id;
        s.action = action;
        s.number = number;
        s.text = text;
        return s;
    }

    // Every level has the managers and a player.
    static PlayerScript Level(float x = 0)
    {
        MakeManagers();
        return MakePlayer(new Vector2(x, 0), null);
    }

    static BodyScript Enemy(float x, string team = "enemies")
    {
        return MakeEnemy(new Vector2(x, 0), null, true, team).GetComponentInChildren<BodyScript>();
    }

    [Fact]
    public void DelayedTriggerRelaysOnceAfterItsDelayRestartedByARepeat()
    {
        Probe p = Add<Probe>();
        DelayedTrigger t = Add<DelayedTrigger>();
        t.id = 1;
        t.targetId = 2;
        t.desiredDelay = 0.5f;
        Send(1);
        Run(0.3f);
        Send(1);
        Run(0.4f);
        // The resend at 0.3 s restarts the 0.5 s delay, so at 0.7 s only the two broadcast 1s have
        // arrived.
        Assert.Equal(new[] { 1, 1 }, p.ids);
        Run(0.2f);
        // At 0.9 s, 0.6 s after the restart, id 2 has been relayed once.
        Assert.Equal(new[] { 1, 1, 2 }, p.ids);
        Run(1);
        Assert.Equal(3, p.ids.Count);
    }

    [Fact]
    public void TimedTriggerFiresEachCycleAfterItsOffsetAndItsIdPausesIt()
    {
        Probe p = Add<Probe>();
        TimedTrigger t = Add<TimedTrigger>();
        t.id = 1;
        t.targetId = 2;
        t.offset = 0.3f;
        t.cycleTime = 0.5f;
        Run(0.2f);
        Assert.Empty(p.ids);
        Run(0.2f);
        // The first fire comes at the 0.3 s offset, and the next at 0.8 s.
        Assert.Equal(new[] { 2 }, p.ids);
        Run(0.8f);
        Assert.Equal(new[] { 2, 2 }, p.ids);
        Send(1);
        Run(2);
        Send(1);
        // Each Send(1) also reaches the probe. No fire happens during the 2 s pause.
        Assert.Equal(new[] { 2, 2, 1, 1 }, p.ids);
        // Resumes with the ~0.1 s that was left, not a whole cycle.
        Run(0.2f);
        Assert.Equal(new[] { 2, 2, 1, 1, 2 }, p.ids);
    }

    [Fact]
    public void DoorSlidesToTheOtherPointStopsAndRestartsWhenThePointMoves()
    {
        Level();
        DoorScript d = Door(2, 0, 2.03f);
        AudioSource loop = d.GetComponent<AudioSource>();
        DoorPosChanger c = Add<DoorPosChanger>();
        c.id = 3;
        c.targetId = 1;
        c.pos = new Vector2(0, 4);
        // The door stays at its first point, y 0, until its id is sent.
        Run(1.2f);
        Send(1);
        Run(0.5f);
        // At speed 2 the door covers about 1 unit in 0.5 s, and the loop sound plays while it
        // moves.
        Assert.InRange(d.transform.position.y, 0.9f, 1.1f);
        Assert.True(loop.isPlaying);
        Assert.Equal(0, d.transform.childCount);
        Run(0.6f);
        Assert.Equal(2.03f, d.transform.position.y);
        Assert.False(loop.isPlaying);
        // On arrival it sits exactly at 2.03, the loop stops and one child object is added.
        Assert.Equal(1, d.transform.childCount);
        // The changer (id 3) moves the door's point to y 4, which starts the door moving again.
        Send(3);
        Run(0.5f);
        Assert.True(loop.isPlaying);
        Run(0.6f);
        Assert.Equal(4, d.transform.position.y);
    }

    [Fact]
    public void DoorSnapsAtItsPoint()
    {
        Level();
        DoorScript d = Door(20, 2.9f, 0);
        Run(0.3f);
        // Starting at the origin, the door covers 2.9 units at speed 20 in 0.145 s, lands exactly
        // on the point and stays there with zero velocity.
        Assert.Equal(2.9f, d.transform.position.y);
        Run(0.5f);
        Assert.Equal(2.9f, d.transform.position.y);
        Assert.Equal(Vector2.zero, d.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(1, d.transform.childCount);
    }

    [Fact]
    public void GravityTriggerSetsBothGravities()
    {
        GravityTrigger g = Add<GravityTrigger>();
        g.id = 4;
        g.gravity = new Vector2(1, 5);
        Send(4);
        Assert.Equal(new Vector2(1, 5), Physics2D.gravity);
        Assert.Equal(new Vector3(1, 5, 0), Physics.gravity);
    }

    [Fact]
    public void WeatherChangerSetsRainSnowAndFogAndTheRainLoopFades()
    {
        Level();
        GameManager gm = GameManager.main;
        gm.rainParticles = Make("Rain", default, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        gm.snowParticles = Make("Snow", default, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        gm.fogOverlay = Make("Fog", default, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        WeatherChanger rain = Add<WeatherChanger>();
        for (int i = 0; i < 3; i++)
        {
            WeatherChanger w = i == 0 ? rain : Add<WeatherChanger>();
            w.id = 5;
            w.type = i;
            // Type 0 (rain) gets 0.75, type 1 (snow) 0.5 and type 2 (fog) 0.25, all on id 5.
            w.value = 0.75f - i * 0.25f;
        }
        AudioSource loop = gm.GetComponent<AudioSource>();
        Run(0.1f);
        Assert.False(gm.rainParticles.isPlaying);
        Send(5);
        Assert.True(gm.rainParticles.isPlaying);
        // The rates are 300 for rain at 0.75 and 100 for snow at 0.5, and the fog's alpha takes
        // its value of 0.25 directly.
        Assert.Equal(300, gm.rainParticles.emission.rateOverTime.constant);
        Assert.Equal(100, gm.snowParticles.emission.rateOverTime.constant);
        Assert.Equal(0.25f, gm.fogOverlay.color.a);
        Run(1);
        // The rain loop's volume rises over time, ending at the rain value of 0.75.
        Assert.InRange(loop.volume, 0.35f, 0.6f);
        Run(10);
        Assert.Equal(0.75f, loop.volume, 2);
        rain.value = 0;
        Send(5);
        Run(1);
        Assert.False(gm.rainParticles.isPlaying);
        // With rain set to 0, the particles stop and the loop fades down.
        Assert.InRange(loop.volume, 0.2f, 0.35f);
    }

    [Fact]
    public void SpecialTriggerRagdollsAndKillsTeamsThenFinishesWhenAllAreDead()
    {
        PlayerScript p = Level();
        BodyScript e = Enemy(40);
        BodyScript g = Enemy(45, "guards");
        MissionManager m = MakeMission();
        // Action 2 puts the "guards" team into half control for 3 s. Action 1 kills the named
        // team, and action 4 finishes the mission once everyone is dead.
        Special(1, 2, 3, "guards");
        Special(2, 1, 0, "enemies");
        Special(3, 1, 0, "guards");
        Special(4, 4, 0, null);
        Run(0.1f);
        Send(1);
        Assert.Equal(St.HalfControl, g.controlState);
        Assert.True(e.CanMove() && p.bodyScript.CanMove());
        Run(2.8f);
        Assert.Equal(St.HalfControl, g.controlState);
        Run(0.4f);
        // Still in half control at 2.9 s, but back in full control at 3.3 s.
        Assert.Equal(St.FullControl, g.controlState);
        Send(2);
        Assert.False(e.isAlive);
        Assert.True(g.isAlive && p.bodyScript.isAlive);
        Send(3);
        Send(4);
        // Both deaths are counted as kills before the mission finishes.
        Assert.Equal(2, m.killAmount);
        Assert.True(m.finished);
    }

    [Fact]
    public void Action4RefusesWhileAnEnemyLivesButAction3Finishes()
    {
        Level();
        Enemy(40);
        MissionManager m = MakeMission();
        Special(1, 4, 0, null);
        Special(2, 3, 0, null);
        Run(0.1f);
        // Action 4 does not finish while one enemy lives, but action 3 finishes anyway.
        Send(1);
        Run(0.1f);
        Assert.False(m.finished);
        Send(2);
        Assert.True(m.finished);
    }

    [Fact]
    public void TeleportZoneMovesTheBodiesInItsBoxAndRecentresOnThePlayer()
    {
        PlayerScript p = Level(20);
        // The 4 by 4 box at x 20 covers x 18 to 22, so the body at 21 is inside and the one at 25
        // is not.
        BodyScript inBox = Enemy(21);
        BodyScript outside = Enemy(25);
        TeleportZone z = Add<TeleportZone>(new Vector2(20, 0));
        z.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        z.GetComponent<BoxCollider2D>().isTrigger = true;
        z.id = 7;
        z.teleportPoint = Make("Point", new Vector2(100, 3)).transform;
        SpriteRenderer far = Make("Far", new Vector2(100, 0), null, typeof(SpriteRenderer), typeof(ObjectUnloader)).GetComponent<SpriteRenderer>();
        Run(0.1f);
        // The far sprite, with an ObjectUnloader, is disabled while the camera is far away.
        Assert.False(far.enabled);
        Send(7);
        Assert.Equal(new Vector3(100, 3, 0), p.bodyScript.transform.position);
        Assert.Equal(new Vector3(100, 3, 0), inBox.transform.position);
        Assert.Equal(new Vector3(25, 0, 0), outside.transform.position);
        // The player and the body in the box are moved to the point, and the camera follows them
        // at z -10, which re-enables the far sprite.
        Assert.Equal(new Vector3(100, 3, -10), Camera.main.transform.position);
        Assert.True(far.enabled);
    }

    [Fact]
    public void AWrongIdChangesNothing()
    {
        PlayerScript p = Level();
        Probe probe = Add<Probe>();
        DelayedTrigger d = Add<DelayedTrigger>();
        d.id = 1;
        d.targetId = 9;
        TimedTrigger t = Add<TimedTrigger>();
        t.id = 1;
        t.offset = t.cycleTime = 100;
        DoorScript door = Door(2, 0, 3);
        DoorPosChanger c = Add<DoorPosChanger>();
        c.id = c.targetId = 1;
        Add<GravityTrigger>().id = 1;
        WeatherChanger w = Add<WeatherChanger>();
        w.id = 1;
        w.value = 1;
        Special(1, 2, 5, null);
        TeleportZone z = Add<TeleportZone>();
        z.id = 1;
        z.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        z.teleportPoint = Make("Point", new Vector2(50, 0)).transform;
        Run(0.1f);
        // Every component listens on id 1 (the delayed trigger relays to 9), so sending 2 must
        // leave every one unchanged.
        Send(2);
        Run(0.5f);
        Assert.Equal(new[] { 2 }, probe.ids);
        Assert.True(t.active);
        Assert.Equal(0, door.transform.position.y);
        Assert.Equal(3, door.point2.position.y);
        // Gravity is still at its default, and the rain intensity is still 0.
        Assert.Equal(new Vector2(0, -9.81f), Physics2D.gravity);
        Assert.Equal(0, GameManager.main.rainIntensity);
        Assert.True(p.bodyScript.CanMove());
        Assert.Equal(Vector3.zero, p.bodyScript.transform.position);
    }
}
