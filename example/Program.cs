/*
 * Runs the example as a program: it builds the level, echoes any logged exception with its stack
 * to the console, plays the level, and exits with 0 if the mission finished and 1 if not.
 * Level.Build seeds the random generator before anything is made, so enemy weapon picks and shot
 * delays repeat from run to run. Level.Play drives the player's input by hand each frame, steps
 * the engine, and prints kills, a status line each second and a summary at the end.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The host's part: builds one small level and plays it frame by frame with the player's input set
/// as a person would play: aim at an enemy with the mouse and fire, reload when empty.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Level level = Level.Build();
        // Only exceptions are echoed; other log messages are ignored.
        Application.logMessageReceived += (condition, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                Console.WriteLine("EXCEPTION: " + condition + "\n" + stack);
            }
        };
        level.Play(Console.WriteLine);
        return level.mission.finished ? 0 : 1;
    }

    /// <summary>
    /// The example's level: a player between two enemies, a door on a timer, and a trigger that
    /// finishes the mission once every enemy is dead.
    /// </summary>
    public class Level
    {
        public PlayerScript player;
        public AIScript[] enemies;
        public MissionManager mission;
        public DoorScript door;
        /// <summary>
        /// Counted by the log handler that Build adds.
        /// </summary>
        public int exceptions;

        public static Level Build()
        {
            Engine.Reset();
            // A fixed seed makes each run draw the same random numbers.
            Random.InitState(7);
            Level level = new Level();
            Application.logMessageReceived += (condition, stack, type) => { if (type == LogType.Exception) level.exceptions++; };
            LevelBuilder.MakeManagers();
            LevelBuilder.MakeGround(new Vector2(0, -2), new Vector2(60, 1.5f));
            level.player = LevelBuilder.MakePlayer(Vector2.zero, LevelBuilder.MakeWeapon("Pistol", 30, 6));
            // Both are set because BodyScript.Update caps health at maxHealth.
            level.player.bodyScript.maxHealth = level.player.bodyScript.health = 300;
            WeaponPreset rifle = LevelBuilder.MakeWeapon("Rifle", 10, 8);
            // One enemy on each side of the player at the origin, seven units away; the second is
            // turned to face right, toward the player.
            level.enemies = new[]
            {
                LevelBuilder.MakeEnemy(new Vector2(7, 0), rifle),
                LevelBuilder.MakeEnemy(new Vector2(-7, 0), rifle, true),
            };
            level.mission = LevelBuilder.MakeMission();

            GameObject door = LevelBuilder.Make("Door", new Vector2(3, 3));
            // Inactive until the door's fields are set.
            door.SetActive(false);
            door.tag = "Activateable";
            level.door = door.AddComponent<DoorScript>();
            door.GetComponent<Rigidbody2D>().isKinematic = true;
            // The door moves between y 3 and y 6, which the printed "door at" values show.
            level.door.point1 = LevelBuilder.Make("DoorClosed", new Vector2(3, 3)).transform;
            level.door.point2 = LevelBuilder.Make("DoorOpen", new Vector2(3, 6)).transform;
            level.door.followingFirstPoint = true;
            level.door.speed = 2;
            level.door.id = 1;
            door.SetActive(true);
            // The timer addresses the door by its id, 1.
            TimedTrigger doorTimer = LevelBuilder.Make("DoorTimer", Vector2.zero).AddComponent<TimedTrigger>();
            doorTimer.targetId = 1;
            doorTimer.offset = 1;
            doorTimer.cycleTime = 1000;

            GameObject finish = LevelBuilder.Make("FinishTrigger", Vector2.zero);
            finish.tag = "Activateable";
            SpecialTrigger special = finish.AddComponent<SpecialTrigger>();
            special.id = 2;
            special.action = 4;
            // Addresses the finish trigger by its id, 2, every half second.
            TimedTrigger finishTimer = LevelBuilder.Make("FinishTimer", Vector2.zero).AddComponent<TimedTrigger>();
            finishTimer.targetId = 2;
            finishTimer.cycleTime = 0.5f;
            return level;
        }

        /// <summary>
        /// Runs at 60 frames a second until the mission has been finished for a second, or 60 s.
        /// </summary>
        public void Play(Action<string> print)
        {
            // 3600 frames of 1/60 s is the 60-second limit; finishedFor stops the loop once the
            // mission has been finished for 60 frames.
            const float dt = 1 / 60f;
            int kills = 0;
            float finishedFor = 0;
            for (int frame = 0; frame < 3600 && finishedFor < 1; frame++)
            {
                BodyScript me = player.bodyScript;
                // Aims at the first enemy still alive, in array order.
                AIScript target = Array.Find(enemies, e => e.body && e.body.isAlive);
                WeaponScript weapon = me.weapon;
                if (target)
                {
                    Engine.SetMousePosition(LevelBuilder.ToScreen(target.body.transform.position));
                }
                // Fires once the sights are on the target, as a person would.
                bool onTarget = target && Vector2.Angle(weapon.transform.right * (me.isRight ? 1 : -1), target.body.transform.position - weapon.transform.position) < 2;
                // The button is pressed only on frames where it was not held on the frame before,
                // so it alternates and each shot is a fresh click for a semi-automatic weapon.
                Engine.SetMouseButton(0, onTarget && !Input.GetMouseButton(0) && weapon.ammo > 0);
                // R is held only while the magazine is empty and no reload is running.
                Engine.SetKey(KeyCode.R, weapon.ammo == 0 && !weapon.isReloading);
                Engine.Frame(dt);

                if (mission.killAmount != kills)
                {
                    kills = mission.killAmount;
                    print($"[{Time.time:0.00}s] kill: {mission.killsText.text}");
                }
                // Every 60 frames, that is once a second.
                if (frame % 60 == 0)
                {
                    string healths = string.Join(", ", Array.ConvertAll(enemies, e => e.body.health.ToString("0")));
                    print($"[{Time.time:0.00}s] player health {me.health:0}, ammo {weapon.ammo}, enemy healths {healths}, door at {door.transform.position.y:0.00}");
                }
                if (mission.finished)
                {
                    finishedFor += dt;
                }
            }
            print($"mission finished: {mission.finished}, {mission.killsText.text}, door at {door.transform.position.y:0.00}");
            print($"rank {mission.finalRankText.text} ({mission.finalToNextText.text}), {mission.finalKillsText.text}");
            print($"{mission.shotsText.text}, {mission.damageText.text}, {mission.headshotsText.text}, {mission.performanceText.text}, time {mission.timeText.text}");
            print($"exceptions logged: {exceptions}");
        }
    }
}
