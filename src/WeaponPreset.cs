/*
 * A weapon definition authored in the inspector and stored as a ScriptableObject asset. It holds
 * stats, appearance, sounds, animations and AI tuning values, and it has no behaviour of its own.
 * Its name field uses the new modifier to hide UnityEngine.Object.name, so it is a separate
 * serialized string rather than the asset's object name. Fields without initializers start at
 * zero, false or null in a new asset.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds a Weapon Preset entry to the asset creation menu, with Weapon as the default file name.
/// </summary>
[CreateAssetMenu(fileName = "Weapon", menuName = "Weapon Preset", order = 1)]
public class WeaponPreset : ScriptableObject
{
    //metadata (gun name, damage, etc)
    [Header("Metadata")]
    [Tooltip("The name of the weapon. Appears in the weapon view and others.")]
    public new string name;

    /// <summary>
    /// shootType is a plain int, so values other than those listed are not rejected here.
    /// </summary>
    [Tooltip("What the weapon will do upon firing. 0 is a normal bullet, 1 is instantiating the tracerLine at the barrel")]
    public int shootType;

    [Tooltip("The delay between firing when LMB is held down. 1 is one second between firing")]
    public float fireDelay;

    [Tooltip("Used in AIs. Average time between shots. Set to the fire delay on auto weapons, set lower on semu auto.")]
    public float desiredFireDelay;

    [Tooltip("The damage the weapon deals when something is shot")]
    public float damage;

    [Tooltip("How fast a weapon aims to the cursor. 1 is very slow aiming, 10 is fast.")]
    public float aimSpeed;

    [Tooltip("How much physical force the weapon will apply when shitting something.")]
    public float knockback;

    /// <summary>
    /// Defaults to 1 in a new asset, as does aiDistanceMult, so knockback and distance start
    /// unscaled.
    /// </summary>
    [Tooltip("Multiplier for the knockback the weapons inflicts on the bearer. Sniper has this lowered")]
    public float selfKnockbackMult = 1;

    /// <summary>
    /// Range only limits the inspector slider; a value set from code is not clamped.
    /// </summary>
    [Tooltip("How close/far away the ai will try to stay to the target with this weapon. 1 is normal distance")]
    [Range(0, 2)]
    public float aiDistanceMult = 1;

    [Tooltip("How much the weapon goes up when fired, in degrees.")]
    public float recoil;

    [Tooltip("How quickly the entity recovers the recoil when the weapon is fired.")]
    public float recoilRevovery;

    [Tooltip("How far the weapon can shoot. Any raycast hits outside this range is ignored.")]
    public float range;

    [Tooltip("How many projectiles this weapon will fire. Most guns gave 1, shotguns have multiple.")]
    public int bulletAmount;

    [Tooltip("Self explanatory.")]
    public int magSize;

    [Tooltip("Affects what enemies can get this weapon randomly. Pistols and other less powerful/low ranking guns get lower power levels, more powerful ones get higher.")]
    public int powerLevel;

    [Tooltip("If true, weapon will shoot continuously, like the old times. If false, it will only shoot on button down.")]
    public bool fullAuto;

    [Header("Appearance")]
    [Tooltip("The sprite of the weapon that is held in the entity's hands.")]
    public Sprite sprite;

    [Tooltip("The sprite of the weapon when out of ammo. If null, the sprite doesnt change.")]
    public Sprite emptySprite;
    public Sprite magExtractedSprite;
    public Sprite magSprite;

    [Tooltip("The sound played when weapon is fired.")]
    public AudioClip fireSound;

    /// <summary>
    /// Lists start empty rather than null, so a new asset can be iterated without a null check.
    /// </summary>
    [Tooltip("A random one of these sounds will be played when a misc surface is shot (walls, crates, etc).")]
    public List<AudioClip> HitSounds = new List<AudioClip>();

    [Tooltip("The animations used when the weapon is used.")]
    public AnimationClip IdleAnim;

    [Tooltip("The animations used when the weapon is used.")]
    public AnimationClip FireAnim;

    [Tooltip("The animations used when the weapon is used.")]
    public AnimationClip ReloadAnim;


    [Tooltip("The blood particle effect that appears when an entity is shot.")]
    public GameObject bloodSplash;

    [Tooltip("The tracer that appears when the weapon is shot. Needs to have a LineRenderer component in it.")]
    public GameObject tracerLine;

    [Tooltip("The object spawned at the barrel when shooting.")]
    public GameObject muzzleFlash;

    [Tooltip("The object to instantiate when the bullet hits a misc object. Usually sparks")]
    public GameObject hitSpark;

    [Tooltip("The sprite that appears on entities when shot.")]
    public List<Sprite> woundSprites = new List<Sprite>();

    [Tooltip("The position of the barrel.")]
    public Vector2 barrelPosition;
    public Vector2 magPosition;

    /// <summary>
    /// Header only groups fields in the inspector and has no effect at runtime.
    /// </summary>
    [Header("Extra")]
    [Tooltip("The ammo type this weapon uses when reloading, etc. 0 is mini ammo, 1 is normal, 2 is heavy, 3 is energy, 4 is explosive.")]
    public int ammoType;

    [Tooltip("The preffered slot for this weapon. 0 for pistols, 1 for your main guns, 2 for snipers and others.")]
    public int slot;

    [Tooltip("How much damage the weapon loses for each unit of distance. Minimum damage dealt is 1.")]
    public float falloff;

    [Tooltip("How much the weapon damage varies. Randomly adds or removes this value.")]
    public float damageRange;

    [Tooltip("Damage multiplier for critical hits. 1 will double the damage, 2 will triple etc.")]
    public float critDamage;

    /// <summary>
    /// Like aiDistanceMult, this limit applies only to the inspector slider.
    /// </summary>
    [Tooltip("Randomly makes the bullet go up/down. 0 is no spread, 1 is a 45 degree spread.")]
    [Range(0, 1)]
    public float bulletSpread;

    [Tooltip("Knock down the user after shooting. Use as a last resort to balance overpowered weapons.")]
    public bool knockDownShot;

    [Tooltip("Sound played when the weapon runs out of ammo. Used by the garand and it's signature ping.")]
    public AudioClip emptySound;

    [Tooltip("Some weapons have lasers on them by default, for balancing.")]
    public bool hasLaser;

    [Tooltip("How many bodies a bullet can penetrate. 2 for one body (if you want 3 penetrated bodies, put 6)")]
    public int penetration;

    [Tooltip("Used for shotguns and such")]
    public bool hasSpecialReload;

    public bool farAim;

    public AnimationClip[] specialAnims;
}
