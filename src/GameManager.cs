/*
 * Holds scene-wide settings and weather. Awake gathers the box colliders of Wall-tagged objects,
 * hands ObjectUnloader its distances squared and builds the rain sound loop. Rain and snow set
 * particle emission to intensity times a maximum rate and fog sets the overlay's alpha; these run
 * once in Start and must be called again after an intensity changes. It also spawns damage numbers
 * and turns every AI back on.
 */
using System.Collections.Generic;
using DigitalRuby.RainMaker;
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager main;
    /// <summary>
    /// Box colliders of the backdrop (objects tagged Wall), gathered at Awake; explosions inside
    /// one crack the backdrop.
    /// </summary>
    public static BoxCollider2D[] wallColls = new BoxCollider2D[0];

    public bool paused;
    public bool debugMode;
    public bool hardMode;
    public int swapAmount = 1;
    public float maxAlertDist = 20;

    [Header("Weather")]
    public float rainIntensity;
    public float snowIntensity;
    public float fogIntensity;
    public ParticleSystem rainParticles;
    public ParticleSystem snowParticles;
    public SpriteRenderer fogOverlay;
    public AudioClip rainSound;
    public float maxRainRate = 400;
    public float maxSnowRate = 200;
    LoopingAudioSource rainLoop;

    [Header("Unloading")]
    public float unloadDistance = 40;
    public float freezeDistance = 60;

    void Awake()
    {
        main = this;
        var colls = new List<BoxCollider2D>();
        // FindGameObjectsWithTag returns only active objects, and each may add several
        // BoxCollider2D components.
        foreach (GameObject w in GameObject.FindGameObjectsWithTag("Wall"))
        {
            colls.AddRange(w.GetComponents<BoxCollider2D>());
        }
        wallColls = colls.ToArray();
        // ObjectUnloader compares squared distances.
        ObjectUnloader.sqrUnloadDist = unloadDistance * unloadDistance;
        // For example, 40 becomes 1600, compared against squared distances without a square root.
        ObjectUnloader.sqrFreezeDist = freezeDistance * freezeDistance;
        if (!rainSound)
        {
            rainSound = Resources.Load<AudioClip>("Sounds/rainLoop");
        }
        // If ResourceManager has not run Awake yet, main is null and the loop gets no mixer group.
        rainLoop = new LoopingAudioSource(this, rainSound, ResourceManager.main ? ResourceManager.main.mixer : null);
    }

    void Start()
    {
        UpdateRain();
        UpdateSnow();
        UpdateFog();
    }

    void Update()
    {
        rainLoop.Update();
    }

    public void UpdateRain()
    {
        // Intensity is not clamped here: 0.5 gives 200 particles per second, and 1.5 gives 600
        // while the sound volume below stops at 1.
        SetParticles(rainParticles, rainIntensity * maxRainRate);
        // The loop fades toward the intensity.
        if (rainIntensity > 0)
        {
            rainLoop.Play(Mathf.Clamp01(rainIntensity));
        }
        else
        {
            rainLoop.Stop();
        }
    }

    public void UpdateSnow()
    {
        SetParticles(snowParticles, snowIntensity * maxSnowRate);
    }

    public void UpdateFog()
    {
        if (fogOverlay)
        {
            Color c = fogOverlay.color;
            // Only the alpha changes; the overlay keeps its colour, and fog above 1 stays fully
            // opaque.
            fogOverlay.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(fogIntensity));
        }
    }

    void SetParticles(ParticleSystem ps, float rate)
    {
        if (!ps)
        {
            return;
        }
        var em = ps.emission;
        em.rateOverTime = rate;
        // A rate of zero or less stops emission; particles already out live on.
        if (rate > 0)
        {
            ps.Play();
        }
        else
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// Spawns a floating number showing the damage rounded to a whole number.
    /// </summary>
    public void DamageNumber(Vector3 pos, float dmg, BodyScript body)
    {
        // global:: is needed because this method's own name, DamageNumber, hides the component
        // type.
        var go = new GameObject("DamageNumber", typeof(TextMeshPro), typeof(global::DamageNumber));
        go.transform.position = pos;
        // Only the text is rounded (7.6 shows "8"); value keeps the exact damage.
        go.GetComponent<TextMeshPro>().text = Mathf.RoundToInt(dmg).ToString();
        var damageNumber = go.GetComponent<global::DamageNumber>();
        damageNumber.body = body;
        damageNumber.value = dmg;
    }

    public void EnableAllAis()
    {
        // FindObjectsOfType skips objects that are inactive, so AIs on them are left as they are.
        foreach (AIScript ai in FindObjectsOfType<AIScript>())
        {
            ai.enabled = true;
        }
    }
}
