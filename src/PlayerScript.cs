/*
 * Reads input each frame and drives the player's body with it. Update first runs the timers that
 * tick even without control: tinnitus decay and slow-motion drain. Then, only while the mission
 * runs and the body is conscious, it sets movement, vertical input, aim, firing and reloading,
 * pulls ammo from dropped weapons in reach, picks up the nearest one, enters or leaves vehicles,
 * toggles slow motion and draws the crosshair line. BodyWeaponChanged and BodyAmmoChanged refresh
 * the HUD texts.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Turns input into the player's body actions, and keeps the slow motion bar, tinnitus and the
/// weapon/ammo HUD.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    public static PlayerScript player;
    public BodyScript bodyScript;

    /// <summary>
    /// Each action is read through the indexer, so removing an entry makes the lookup throw
    /// KeyNotFoundException; rebind by replacing the value.
    /// </summary>
    public Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "Left", KeyCode.A }, { "Right", KeyCode.D }, { "Up", KeyCode.W }, { "Down", KeyCode.S },
        { "Fire", KeyCode.Mouse0 }, { "Reload", KeyCode.R }, { "Pickup", KeyCode.E }, { "Use", KeyCode.F },
        { "Slowmo", KeyCode.LeftShift }, { "SkipSong", KeyCode.N },
    };

    public float pickupRange = 1.5f;

    public float slowmoBar;
    public float maxSlowmo = 10;
    // Bar spent per real second of slow motion.
    public float slowmoDrain = 2;
    public bool inSlowmo;

    public float actTin;
    public float tinnitusAmount;
    // Recoil the player's arms take from a hit; WeaponScript flips its sign each hit.
    public float aimPunchAmount = 100;

    public Sprite[] ammoImages = new Sprite[5];
    public Canvas mainCanvas;
    public LineRenderer crossLine;
    public TextMeshProUGUI weaponText;
    public TextMeshProUGUI ammoText;

    public bool missFinished;
    public bool observed;
    public bool plazmaBurstActivated;

    void Awake()
    {
        player = this;
        if (!bodyScript)
        {
            bodyScript = GetComponentInChildren<BodyScript>();
        }
        if (bodyScript)
        {
            bodyScript.isPlayer = true;
        }
    }

    void Update()
    {
        BodyScript body = bodyScript;
        actTin = Mathf.Max(0, actTin - Time.deltaTime * 2);
        // actTin falls by 2 per second and tinnitusAmount eases toward actTin / 10: actTin 5 aims
        // at 0.5, and 10 or more aims at 1.
        tinnitusAmount = Mathf.Lerp(tinnitusAmount, Mathf.Clamp01(actTin / 10), Time.deltaTime * 4);

        if (inSlowmo)
        {
            // Real time, so the drain ignores the slowed clock; with maxSlowmo 10 and slowmoDrain
            // 2 a full bar lasts 5 real seconds.
            slowmoBar -= Time.unscaledDeltaTime * slowmoDrain;
            if (slowmoBar <= 0)
            {
                inSlowmo = false;
            }
        }
        // Also caps anything that refilled the bar above maxSlowmo.
        slowmoBar = Mathf.Clamp(slowmoBar, 0, maxSlowmo);

        // The body is held Idle and every control below is skipped, the slow-motion key included;
        // the drain above still runs.
        if (missFinished || !body.IsConsc())
        {
            body.CurrentState = BodyScript.EntityState.Idle;
            return;
        }

        bool left = Input.GetKey(keys["Left"]), right = Input.GetKey(keys["Right"]);
        // Both keys or neither give Idle.
        body.CurrentState = left == right ? BodyScript.EntityState.Idle
            : right ? BodyScript.EntityState.MoveRight : BodyScript.EntityState.MoveLeft;
        // Gives 1, 0 or -1; Up and Down together cancel to 0.
        body.upVector = (Input.GetKey(keys["Up"]) ? 1 : 0) - (Input.GetKey(keys["Down"]) ? 1 : 0);
        if (Camera.main)
        {
            body.targetLookPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        WeaponScript wep = body.weapon;
        if (!body.unarmed && wep)
        {
            // Full-auto weapons call Shoot on every frame the key is held, others only on the
            // frame it goes down.
            if (wep.stats.fullAuto ? Input.GetKey(keys["Fire"]) : Input.GetKeyDown(keys["Fire"]))
            {
                wep.Shoot();
            }
            if (Input.GetKeyDown(keys["Reload"]))
            {
                wep.ReloadWeapon();
            }
        }

        // Every dropped weapon in reach gives up its ammo; the nearest one can be taken.
        DroppedWeapon nearest = null;
        float nearestDist = float.MaxValue;
        foreach (Collider2D col in Physics2D.OverlapCircleAll(body.transform.position, pickupRange))
        {
            if (col.TryGetComponent(out DroppedWeapon dropped))
            {
                dropped.AmmoGet(body);
                float dist = Vector2.Distance(body.transform.position, dropped.transform.position);
                if (dropped && dist < nearestDist)
                {
                    nearest = dropped;
                    nearestDist = dist;
                }
            }
        }
        if (nearest && Input.GetKeyDown(keys["Pickup"]))
        {
            // PickupWeapon swaps the ground weapon to the one held in that slot, so read it first.
            WeaponPreset preset = nearest.stats;
            int ammo = nearest.ammoAmount;
            nearest.PickupWeapon(body);
            // After PickupWeapon, the saved preset and ammo go into the preset's slot, and
            // ChangeWeapon equips it.
            body.weapons[preset.slot] = preset;
            body.weaponAmmos[preset.slot] = ammo;
            body.ChangeWeapon(preset.slot);
        }

        if (Input.GetKeyDown(keys["Use"]))
        {
            if (body.inVehicle)
            {
                body.ExitVehicle();
            }
            else
            {
                VehicleBase closest = null;
                foreach (VehicleBase vehicle in FindObjectsOfType<VehicleBase>())
                {
                    // The vehicle whose mainPart is nearest wins, with no distance limit here.
                    if (!closest || Vector2.Distance(vehicle.mainPart.transform.position, body.transform.position) < Vector2.Distance(closest.mainPart.transform.position, body.transform.position))
                    {
                        closest = vehicle;
                    }
                }
                if (closest)
                {
                    closest.EnterVehicle(body);
                }
            }
        }

        if (Input.GetKeyDown(keys["Slowmo"]))
        {
            // The key toggles: turning on needs some bar left and starts the screen effect, while
            // turning off only clears the flag.
            if (inSlowmo)
            {
                inSlowmo = false;
            }
            else if (slowmoBar > 0)
            {
                inSlowmo = true;
                if (ScreenFXManager.main)
                {
                    ScreenFXManager.main.StartSlowmo();
                }
            }
        }

        if (crossLine)
        {
            // Hidden while unarmed or without a weapon; otherwise it runs from the barrel, turned
            // into world space, to the aim point.
            crossLine.enabled = !body.unarmed && wep;
            if (crossLine.enabled)
            {
                crossLine.SetPosition(0, wep.transform.TransformPoint(wep.stats.barrelPosition));
                crossLine.SetPosition(1, body.targetLookPos);
            }
        }
    }

    public void BodyWeaponChanged()
    {
        if (weaponText)
        {
            weaponText.text = bodyScript.unarmed ? "Unarmed" : bodyScript.weapon.stats.name;
        }
    }

    public void BodyAmmoChanged()
    {
        if (ammoText)
        {
            WeaponScript wep = bodyScript.weapon;
            // Shows the magazine, then the reserve for the weapon's ammo type, as "12 / 90"; it is
            // empty while unarmed.
            ammoText.text = bodyScript.unarmed ? "" : wep.ammo + " / " + bodyScript.ammoAmount[wep.stats.ammoType];
        }
    }
}
