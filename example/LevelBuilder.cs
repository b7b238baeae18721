/*
 * Builds the objects of a level in code: a camera and the manager objects, ground, a mission
 * manager with its UI texts, weapon presets, and bodies with limbs and a held weapon for the
 * player or for enemies. Make is the base that the other builders go through to create, parent and
 * place an object. Several builders keep the root inactive while they add components and set
 * fields, then activate it, so the components' Awake runs only after their fields and children
 * exist. ToScreen turns a world point into the screen pixels that the main camera shows it at.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Builds the pieces of a level in code, the way the engine would load them from a scene: the
/// example's level, and the tests' small scenes.
/// </summary>
public static class LevelBuilder
{
    /// <summary>
    /// The given types are added as components by the GameObject constructor. With a parent, pos is
    /// a local position; without one, it is a world position, with z at 0.
    /// </summary>
    public static GameObject Make(string name, Vector2 pos, Transform parent = null, params System.Type[] types)
    {
        GameObject go = new GameObject(name, types);
        if (parent)
        {
            // worldPositionStays false keeps the new object's local values as they are, so the
            // localPosition set next is measured from the parent.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
        }
        else
        {
            go.transform.position = pos;
        }
        return go;
    }

    /// <summary>
    /// The object is placed at the origin, or at the parent's origin if one is given, and carries
    /// only T, which is returned.
    /// </summary>
    public static T Make<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, Vector2.zero, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// The main camera and the managers every level has: GameManager, ResourceManager and
    /// ScreenFXManager with its volume.
    /// </summary>
    public static void MakeManagers()
    {
        // The camera sits at z -10 so that sprites at z 0 lie in front of it.
        GameObject cam = Make("Main Camera", Vector2.zero, null, typeof(Camera), typeof(CameraFollow));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        // One mixer group is shared by ResourceManager and ScreenFXManager.
        var mixer = new AudioMixerGroup { audioMixer = new AudioMixer() };
        GameObject managers = new GameObject("Managers");
        // Kept inactive until every field is set, so the managers wake with their mixer and
        // sprites already in place.
        managers.SetActive(false);
        ResourceManager resources = managers.AddComponent<ResourceManager>();
        resources.mixer = mixer;
        // Blank eyes for goreId 0, the only character kind the builders make.
        resources.characterEyes = new[] { Resources.Load<Sprite>("Characters/Eyes") };
        managers.AddComponent<GameManager>();
        VolumeProfile profile = managers.AddComponent<Volume>().profile;
        profile.Add<ColorAdjustments>();
        profile.Add<Vignette>();
        profile.Add<DepthOfField>();
        managers.AddComponent<ScreenFXManager>().mixer = mixer;
        managers.SetActive(true);
    }

    /// <summary>
    /// A MissionManager with its texts, finish screen and one after-point (under its second child).
    /// </summary>
    public static MissionManager MakeMission()
    {
        // Kept inactive until every field is set, for the same reason as the managers.
        GameObject go = new GameObject("MissionManager");
        go.SetActive(false);
        MissionManager m = go.AddComponent<MissionManager>();
        m.finishScreen = Make("FinishScreen", Vector2.zero, go.transform);
        Make("AfterPoints", Vector2.zero, go.transform);
        // GetChild(1) is AfterPoints only because FinishScreen was made first; swapping the two
        // Make calls would put the after-point under the finish screen.
        Make("AfterPoint", new Vector2(3, 2), go.transform.GetChild(1));
        m.finishScreen.SetActive(false);
        // The image and texts are made at the scene root, not under the mission object.
        m.blackImg = Make<Image>("Black");
        m.blackImg.gameObject.SetActive(false);
        m.killsText = Make<TextMeshProUGUI>("Kills");
        m.missionCompleteText = Make<TextMeshProUGUI>("Complete");
        m.finalKillsText = Make<TextMeshProUGUI>("FinalKills");
        m.finalRankText = Make<TextMeshProUGUI>("Rank");
        m.finalToNextText = Make<TextMeshProUGUI>("ToNext");
        m.timeText = Make<TextMeshProUGUI>("Time");
        m.damageText = Make<TextMeshProUGUI>("Damage");
        m.shotsText = Make<TextMeshProUGUI>("Shots");
        m.headshotsText = Make<TextMeshProUGUI>("Headshots");
        m.performanceText = Make<TextMeshProUGUI>("Performance");
        m.ingameTimeText = Make<TextMeshProUGUI>("IngameTime");
        // Seven rank colours, all white.
        m.rankColors = new[] { Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white };
        go.SetActive(true);
        return m;
    }

    public static GameObject MakeGround(Vector2 pos, Vector2 size)
    {
        // The Ground layer is what BodyScript's ground raycast and AIScript's line-of-sight check
        // test against. The collider size is in local units around pos.
        GameObject g = Make("Ground", pos, null, typeof(BoxCollider2D), typeof(SpriteRenderer));
        g.layer = LayerMask.NameToLayer("Ground");
        g.tag = "Ground";
        g.GetComponent<BoxCollider2D>().size = size;
        return g;
    }

    /// <summary>
    /// An empty clip that carries only a name and a length; BodyScript.ChangeWeapon plays the arms
    /// state with IdleAnim's name.
    /// </summary>
    public static AnimationClip Clip(string name, float length)
    {
        return new AnimationClip { name = name, length = length };
    }

    /// <summary>
    /// A pistol-like preset: semi-automatic, one bullet, no penetration.
    /// </summary>
    public static WeaponPreset MakeWeapon(string name = "Pistol", float damage = 30, int magSize = 6)
    {
        // The sprite and sound are loaded from Resources by the weapon's name, so a "Rifle" preset
        // reads "Weapons/Rifle" and "Sounds/Rifle". Slot 1 is the middle of the body's three
        // weapon slots, and ammoType 1 indexes the second entry of BodyScript.ammoAmount.
        WeaponPreset w = ScriptableObject.CreateInstance<WeaponPreset>();
        w.name = name;
        w.damage = damage;
        w.magSize = magSize;
        w.fireDelay = 0.25f;
        w.desiredFireDelay = 0.6f;
        w.aimSpeed = 10;
        w.recoil = 2;
        w.recoilRevovery = 5;
        w.range = 40;
        w.bulletAmount = 1;
        w.critDamage = 1;
        w.ammoType = 1;
        w.slot = 1;
        w.barrelPosition = new Vector2(0.5f, 0);
        w.sprite = Resources.Load<Sprite>("Weapons/" + name);
        w.magExtractedSprite = w.sprite;
        w.fireSound = Resources.Load<AudioClip>("Sounds/" + name);
        // The fire sound doubles as the only hit sound, and the weapon sprite as the only wound
        // sprite.
        w.HitSounds.Add(w.fireSound);
        w.woundSprites.Add(w.sprite);
        w.IdleAnim = Clip(name + "Idle", 0.5f);
        w.FireAnim = Clip(name + "Fire", 0.2f);
        w.ReloadAnim = Clip(name + "Reload", 1);
        return w;
    }

    /// <summary>
    /// A body under a holder object (where the AIScript or PlayerScript goes): a torso with a
    /// head, two arms and two legs, the arms holding a weapon. It stands still: no gravity.
    /// </summary>
    public static BodyScript MakeBody(GameObject holder, string team, WeaponPreset weapon)
    {
        // The body's own collider is 0.6 by 1.8 units.
        GameObject go = Make("Body", Vector2.zero, holder.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator));
        go.tag = "Body";
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 1.8f);
        Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        rb.freezeRotation = true;
        BodyScript body = go.AddComponent<BodyScript>();
        body.team = team;
        body.BodyAnimator = go.GetComponent<Animator>();
        // Marking the head critical makes BodyScript.Awake pick it as headTransform.
        MakeLimb(body, "Head", new Vector2(0, 1.1f), 0).isCritical = true;
        MakeLimb(body, "LegL", new Vector2(-0.15f, -1.2f), 2);
        MakeLimb(body, "LegR", new Vector2(0.15f, -1.2f), 2);
        GameObject arms = Make("Arms", new Vector2(0, 0.4f), go.transform, typeof(Animator));
        body.Arms = arms.transform;
        body.ArmsAnimator = arms.GetComponent<Animator>();
        // The arm goes under Arms, not the body, so it turns with the arms when they aim.
        MakeLimb(body, "Arm", new Vector2(0.3f, 0), 1, arms.transform);
        WeaponScript w = Make("Weapon", new Vector2(0.6f, 0), arms.transform, typeof(SpriteRenderer)).AddComponent<WeaponScript>();
        w.body = body;
        w.stats = weapon ? weapon : MakeWeapon();
        // Gathers every collider under the body, inactive ones included. The limbs already exist
        // at this point, but the casing below is made afterwards.
        w.ignoredCols.AddRange(go.GetComponentsInChildren<Collider2D>(true));
        // The casing particle that the weapon's prefab holds; it plays only when the reload clip calls DoCasing.
        w.casing = Make("Casing", Vector2.zero, w.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Stopped so it does not emit until the reload clip asks for it.
        w.casing.Stop();
        body.weapon = w;
        // The preset goes in the slot it names; with currentWeapon set, BodyScript.Start fills
        // that slot's magazine and selects it.
        body.weapons[w.stats.slot] = w.stats;
        body.currentWeapon = w.stats.slot;
        return body;
    }

    public static LimbScript MakeLimb(BodyScript body, string name, Vector2 localPos, int limbType, Transform parent = null)
    {
        // Limbs default to the body as parent. They are kinematic, so they ride with the body
        // rather than fall on their own.
        GameObject go = Make(name, localPos, parent ? parent : body.transform, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SpriteRenderer));
        go.layer = LayerMask.NameToLayer("Entity");
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.4f);
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        LimbScript limb = go.AddComponent<LimbScript>();
        limb.limbType = limbType;
        return limb;
    }

    public static PlayerScript MakePlayer(Vector2 pos, WeaponPreset weapon)
    {
        // The holder stays inactive until the body, limbs, weapon and HUD references exist, so
        // BodyScript.Awake finds its limbs and weapon among its children.
        GameObject holder = Make("Player", pos);
        holder.SetActive(false);
        BodyScript body = MakeBody(holder, "player", weapon);
        PlayerScript p = holder.AddComponent<PlayerScript>();
        p.bodyScript = body;
        // The canvas and aim line are made at the scene root; only the two texts go under the
        // canvas.
        p.mainCanvas = Make("Canvas", Vector2.zero, null, typeof(Canvas)).GetComponent<Canvas>();
        p.crossLine = Make("CrossLine", Vector2.zero, null, typeof(LineRenderer)).GetComponent<LineRenderer>();
        p.weaponText = Make<TextMeshProUGUI>("WeaponText", p.mainCanvas.transform);
        p.ammoText = Make<TextMeshProUGUI>("AmmoText", p.mainCanvas.transform);
        holder.SetActive(true);
        return p;
    }

    public static AIScript MakeEnemy(Vector2 pos, WeaponPreset weapon, bool faceRight = false, string team = "enemies")
    {
        // Inactive while built, as for the player.
        GameObject holder = Make("Enemy", pos);
        holder.SetActive(false);
        BodyScript body = MakeBody(holder, team, weapon);
        AIScript ai = holder.AddComponent<AIScript>();
        holder.SetActive(true);
        // Called after activation, so Awake has already set the look target straight ahead to the
        // right. Bodies start facing right, so the default faceRight false turns the enemy left
        // and mirrors that look target with it.
        body.SwitchDir(faceRight);
        return ai;
    }

    /// <summary>
    /// The screen position that the main camera maps to a world point (the host's mouse).
    /// </summary>
    public static Vector3 ToScreen(Vector2 world)
    {
        // Viewport coordinates run from 0 to 1 and are scaled to pixels: a point at viewport (0.5,
        // 0.5) on a 1920 by 1080 screen gives (960, 540). Depth is dropped.
        Camera cam = Camera.main;
        Vector3 view = cam.WorldToViewportPoint(world);
        return new Vector3(view.x * Screen.width, view.y * Screen.height, 0);
    }
}
