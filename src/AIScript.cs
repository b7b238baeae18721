/*
 * Drives an enemy body each frame from what it can see. Update takes the player's body through
 * PlayerScript.player, raises suspicion while it sees a player of another team and takes the
 * player as its target once suspicion reaches 1, then records where it last saw its target. It
 * writes its choices into its BodyScript as a movement state, from targetX, and a look position;
 * the body does the moving and aiming itself. Fight moves it to a set distance from a seen target,
 * shoots on a randomised cooldown and reloads when empty, and otherwise walks to where the target
 * was last seen.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy brain on the parent of its body: grows suspicious while it sees the player, then fights
/// its target (shoots, reloads, keeps its distance) and searches where it last saw it.
/// </summary>
public class AIScript : MonoBehaviour
{
    [HideInInspector]
    public BodyScript body;

    public float sightRange = 20;
    // Suspicion gained per second while the player is seen.
    public float noticeSpeed = 1;
    public float fightDistance = 7;
    public float threatMusicAmount = 0.3f;
    public bool followPlayer;
    public bool startUnarmed;
    public bool randomizeWeaponOnStart = true;
    public int maxWeaponPower = 1;

    public float susness;
    public bool alerted;
    public bool isFighting;
    public bool seesPlayer;
    public BodyScript targetBody;
    public Vector2 lastSeen;
    public float timeSinceLastSeen = 999;
    public float targetX;

    Vector2 customLookPos;
    float customLookTime;
    float shootCool;

    void Start()
    {
        // The body has to be a child of this object.
        body = GetComponentInChildren<BodyScript>();
        // Starting at its own x keeps it idle until something moves targetX.
        targetX = body.transform.position.x;
        if (startUnarmed)
        {
            body.ChangeToUnarmed();
        }
        else if (randomizeWeaponOnStart)
        {
            // If no weapon is at or below maxWeaponPower, the body keeps the weapon it already
            // has.
            List<WeaponPreset> pool = new List<WeaponPreset>(LevelLoader.AllWeapons()).FindAll(w => w.powerLevel <= maxWeaponPower);
            if (pool.Count > 0)
            {
                WeaponPreset wep = pool[Random.Range(0, pool.Count)];
                body.weapons[wep.slot] = wep;
                body.weaponAmmos[wep.slot] = wep.magSize;
                body.ChangeWeapon(wep.slot);
            }
        }
    }

    /// <summary>
    /// The position is looked at for the given seconds unless the target is in sight, which takes
    /// priority in Update.
    /// </summary>
    public void CustomLook(Vector2 pos, float seconds)
    {
        customLookPos = pos;
        customLookTime = seconds;
    }

    /// <summary>
    /// A body facing right at x 0 sees a target at x 7 but not one at x -7 until alerted. Any
    /// Ground collider between the two blocks the view.
    /// </summary>
    bool CanSee(BodyScript other)
    {
        Vector2 from = body.transform.position;
        Vector2 to = other.transform.position;
        // Before it is alerted it only sees what is in front of it.
        return other.isAlive && Vector2.Distance(from, to) < sightRange && (alerted || (to.x > from.x) == body.isRight)
            && !Physics2D.Linecast(from, to, LayerMask.GetMask("Ground"));
    }

    void Update()
    {
        // Both timers run down even while the body is unconscious.
        customLookTime -= Time.deltaTime;
        shootCool -= Time.deltaTime;
        if (!body || !body.IsConsc())
        {
            seesPlayer = isFighting = false;
            return;
        }
        Vector2 pos = body.transform.position;
        BodyScript player = PlayerScript.player ? PlayerScript.player.bodyScript : null;
        seesPlayer = player && CanSee(player);

        if (seesPlayer && player.team != body.team)
        {
            // With noticeSpeed 1, one second of steady sight alerts it. Below 1, suspicion falls
            // by 0.2 a second, so 0.5 fades to 0 in 2.5 s; once at 1 it no longer falls, and
            // alerted stays set.
            susness = Mathf.Min(1, susness + Time.deltaTime * noticeSpeed);
            if (susness >= 1)
            {
                alerted = true;
                // An existing living target is kept.
                if (!targetBody || !targetBody.isAlive)
                {
                    targetBody = player;
                }
            }
        }
        else if (susness < 1)
        {
            susness = Mathf.Max(0, susness - Time.deltaTime * 0.2f);
        }

        // Reuses seesPlayer when the target is the player instead of checking sight again.
        bool seesTarget = targetBody && (targetBody == player ? seesPlayer : CanSee(targetBody));
        if (seesTarget)
        {
            lastSeen = targetBody.transform.position;
            timeSinceLastSeen = 0;
        }
        else
        {
            timeSinceLastSeen += Time.deltaTime;
        }
        // It keeps fighting while the target lives, even out of sight, which sends it to lastSeen.
        isFighting = targetBody && targetBody.isAlive;

        if (isFighting)
        {
            Fight(seesTarget);
            // Keeps the level's fight music going while it fights the player; low-health fight music stays.
            if (Sound.gameSound && targetBody == player)
            {
                Sound.gameSound.ChangeSongByType(Sound.gameSound.currentPlayingSong == Sound.SongType.FightLow ? Sound.SongType.FightLow : Sound.SongType.Fight);
            }
        }
        else if (followPlayer && player)
        {
            targetX = player.transform.position.x;
        }

        float dx = targetX - pos.x;
        // A 0.5-unit dead zone: with targetX 7.3 and x 7 it stands idle.
        body.CurrentState = Mathf.Abs(dx) < 0.5f ? BodyScript.EntityState.Idle
            : dx > 0 ? BodyScript.EntityState.MoveRight : BodyScript.EntityState.MoveLeft;

        // Look priority: the target in sight, then a custom look, then the last seen spot while
        // fighting, then straight ahead.
        if (seesTarget)
        {
            body.targetLookPos = targetBody.transform.position;
        }
        else if (customLookTime > 0)
        {
            body.targetLookPos = customLookPos;
        }
        else if (isFighting)
        {
            body.targetLookPos = lastSeen;
        }
        else
        {
            // Looks 5 units ahead and 0.5 up, in the direction it walks or else the one it faces.
            float dir = body.CurrentState == BodyScript.EntityState.Idle ? (body.isRight ? 1 : -1) : Mathf.Sign(dx);
            body.targetLookPos = pos + new Vector2(dir * 5, 0.5f);
        }
    }

    void Fight(bool seesTarget)
    {
        WeaponScript wep = body.weapon;
        bool armed = !body.unarmed && wep;
        if (seesTarget)
        {
            // Keeps its weapon's distance from the target, on the side it is on.
            float tx = targetBody.transform.position.x;
            float side = Mathf.Sign(body.transform.position.x - tx);
            // With fightDistance 7 and a distance multiplier of 1, an enemy at x 7 facing a target
            // at x 0 holds at x 7. Unarmed, the factor 0.1 brings it to 0.7 units. Mathf.Sign
            // gives 1 for 0, so an enemy standing at the target's x goes to its right.
            targetX = tx + side * fightDistance * (armed ? wep.stats.aiDistanceMult : 0.1f);
            if (armed && wep.ammo > 0 && shootCool < 0 && wep.CanShoot())
            {
                wep.Shoot();
                // A desiredFireDelay of 0.6 gives a wait of 0.36 to 0.84 s.
                shootCool = wep.stats.desiredFireDelay * Random.Range(0.6f, 1.4f);
            }
        }
        else
        {
            targetX = lastSeen.x;
        }
        // Reloads whenever the magazine is empty, in sight of the target or not.
        if (armed && wep.ammo <= 0)
        {
            wep.ReloadWeapon();
        }
    }
}
