/*
 * Plays layered adaptive music. Each clip of the chosen progression gets its own looping
 * AudioSource, all started at the same DSP time. Update derives an intensity from the player's
 * stamina and from the AIs hunting the player, then fades the layers in one after another as it
 * rises. A coroutine realigns the layers every 5 s. When intensity drops to zero, the layers are
 * cut down to another progression of the same track. Observify switches to the scary track and
 * turns the manager on even under the simple-music setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewMusicManager : MonoBehaviour
{
    public static NewMusicManager main;
    public ProcTrack[] combatTracks;
    public ProcTrack scaryTrack;
    ProcTrack currentTrack;
    Progression curProgression;
    public float intensity;
    /// <summary>
    /// Index order is layer order: source i fades in only after sources 0 to i−1.
    /// </summary>
    [SerializeField] List<AudioSource> sources;
    float layerAmount;
    float targetIntensity;
    float syncCheckTime;
    List<AIScript> ais;
    public float desiredVolume;
    bool simpleMusic;
    float trackVol;
    public bool finishedMission;
    /// <summary>
    /// Set whenever a song is chosen, so a fresh song is not reshuffled until intensity has risen
    /// again after the shuffle cooldown.
    /// </summary>
    bool hasShuffledLayers;
    float shuffleTime;
    private void Awake()
    {
        main = this;
        // With simple music chosen, Start disables this component, so Update and the layer logic
        // do not run unless Observify turns it on.
        simpleMusic = PlayerPrefs.GetInt("simpleMusic") > 0;
        // If the key was never saved, GetFloat returns 0 and every layer plays silent.
        desiredVolume = PlayerPrefs.GetFloat("musicVol");
    }
    void Start()
    {
        if (!simpleMusic)
        {
            SelectSong();
            StartCoroutine(SyncSources());
            ais = new List<AIScript>();
            // AIs are collected once here, so AIs created later do not add threat.
            ais.AddRange(FindObjectsOfType<AIScript>());
        }
        else
        {
            enabled = false;
        }
    }
    /// <summary>
    /// Rebuilds the layers from the scary track exactly as SelectSong does for combat tracks. If
    /// the manager was disabled, it enables it, starts the sync coroutine and enables all AIs
    /// before collecting them.
    /// </summary>
    public void Observify()
    {
        foreach (var item in sources)
        {
            Destroy(item);
        }
        sources.Clear();
        currentTrack = scaryTrack;
        curProgression = currentTrack.progressions[Random.Range(0, currentTrack.progressions.Length)];
        layerAmount = curProgression.Clips.Length;
        trackVol = currentTrack.volume;
        hasShuffledLayers = true;
        for (int i = 0; i < curProgression.Clips.Length; i++)
        {
            AudioSource layerSource = gameObject.AddComponent<AudioSource>();
            layerSource.playOnAwake = false;
            layerSource.dopplerLevel = 0;
            layerSource.spatialBlend = 0;
            layerSource.loop = true;
            layerSource.volume = 0;
            layerSource.clip = curProgression.Clips[i];
            layerSource.outputAudioMixerGroup = ResourceManager.main.mixer;
            // All layers are scheduled at the current DSP time, so they start in step.
            layerSource.PlayScheduled(AudioSettings.dspTime);
            sources.Add(layerSource);
        }
        if (!enabled)
        {
            enabled = true;
            StartCoroutine(SyncSources());
            ais = new List<AIScript>();
            GameManager.main.EnableAllAis();
            ais.AddRange(FindObjectsOfType<AIScript>());
        }
    }
    private void Update()
    {
        shuffleTime -= Time.deltaTime;
        // Skipping songs is ignored while the player is observed.
        if (Input.GetKeyDown(PlayerScript.player.keys["SkipSong"]))
        {
            if (!PlayerScript.player.observed)
            {
                SelectSong();
            }
        }
        float threatAmount = 0;
        BodyScript player = PlayerScript.player.bodyScript;
        // Only conscious AIs targeting the player count: full threatMusicAmount if seen within 5
        // s, half within 15 s, nothing after that.
        for (int i = 0; i < ais.Count; i++)
        {
            if (ais[i].body.IsConsc() && ais[i].targetBody == player)
            {
                if (ais[i].timeSinceLastSeen < 5)
                {
                    threatAmount += ais[i].threatMusicAmount;
                }
                else if (ais[i].timeSinceLastSeen < 15)
                {
                    threatAmount += ais[i].threatMusicAmount * 0.5f;
                }
            }
        }
        // Eases toward 1 − stamina/maxHealth + 1.35 × threat at rate 2 per second; e.g. stamina 50
        // of 100 with threat 0.2 aims at 0.5 + 0.27 = 0.77.
        targetIntensity = Mathf.Lerp(targetIntensity, 1 - player.stamina / player.maxHealth + threatAmount * 1.35f, Time.deltaTime * 2);
        // Intensity jumps up to targetIntensity only while some threat exists, and always decays by
        // 0.05 per second, so going from full to zero takes 20 s.
        if (intensity < targetIntensity)
        {
            if (threatAmount > 0)
            {
                intensity = targetIntensity;
            }
        }
        intensity -= Time.deltaTime * 0.05f;
        intensity = Mathf.Clamp01(intensity);
        // A finished mission, or a dead player with swapAmount at or below zero, silences every
        // layer.
        if (finishedMission)
        {
            intensity = 0;
        }
        if (!player.isAlive)
        {
            if (GameManager.main.swapAmount <= 0)
            {
                intensity = 0;
            }
        }
        // Layer i gets (intensity × n − i) before volume scaling; e.g. with 4 layers at intensity
        // 0.6 the factors are 2.4, 1.4, 0.4 and −0.6.
        for (int i = 0; i < layerAmount; i++)
        {
            sources[i].volume = (intensity * layerAmount - i) * trackVol * desiredVolume;
        }
        syncCheckTime += Time.deltaTime;
        // The first frame at zero intensity triggers one shuffle and a 15 s cooldown.
        if (intensity <= 0)
        {
            if (!hasShuffledLayers)
            {
                hasShuffledLayers = true;
                ShuffleLayers();
                shuffleTime = 15;
                print("Shuffling layers");
            }
        }
        // After the cooldown, any intensity above zero re-arms the shuffle for the next time the
        // music falls silent.
        if (shuffleTime < 0)
        {
            if (intensity > 0)
            {
                hasShuffledLayers = false;
            }
        }
    }
    /// <summary>
    /// Every 5 real-time seconds, sets each source's playback position to that of the first source.
    /// </summary>
    IEnumerator SyncSources()
    {
        while (true)
        {
            if(sources[0])
            {
                foreach (AudioSource item in sources)
                {
                    item.timeSamples = sources[0].timeSamples;
                }
                yield return new WaitForSecondsRealtime(5);
            }
        }
    }
    public void BecomeScary()
	{

	}
    /// <summary>
    /// Keeps only existing sources whose clip belongs to a random progression of the current track,
    /// in that progression's clip order, and destroys the rest. No sources are created.
    /// </summary>
    public void ShuffleLayers()
	{
        // Nothing to shuffle before a song has been chosen.
        if (currentTrack == null)
        {
            return;
        }
        List<AudioSource> sourcesLayers = new List<AudioSource>();
        Progression newProg = currentTrack.progressions[Random.Range(0, currentTrack.progressions.Length)];
        // Clips of the new progression that have no existing source are skipped, so the layer
        // count can only shrink.
        for (int i = 0; i < newProg.Clips.Length; i++)
        {
            foreach (AudioSource item in sources)
            {
                if(item.clip == newProg.Clips[i])
                {
                    sourcesLayers.Add(item);
                }
            }
        }
        foreach (AudioSource item in sources)
        {
            if (!sourcesLayers.Contains(item))
            {
                Destroy(item);
            }
        }
        sources = sourcesLayers;
        // The volume ramp in Update now spreads over fewer layers; e.g. 4 sources and a
        // progression sharing 2 of their clips leaves 2 layers.
        layerAmount = sources.Count;
    }
    /// <summary>
    /// Destroys every current source and builds one per clip of a random progression of a random
    /// combat track.
    /// </summary>
    public void SelectSong()
    {
        foreach (var item in sources)
        {
            Destroy(item);
        }
        sources.Clear();
        currentTrack = combatTracks[Random.Range(0, combatTracks.Length)];
        curProgression = currentTrack.progressions[Random.Range(0, currentTrack.progressions.Length)];
        layerAmount = curProgression.Clips.Length;
        trackVol = currentTrack.volume;
        hasShuffledLayers = true;
        for (int i = 0; i < curProgression.Clips.Length; i++)
        {
            AudioSource layerSource = gameObject.AddComponent<AudioSource>();
            layerSource.playOnAwake = false;
            layerSource.dopplerLevel = 0;
            layerSource.spatialBlend = 0;
            layerSource.loop = true;
            layerSource.volume = 0;
            layerSource.clip = curProgression.Clips[i];
            layerSource.outputAudioMixerGroup = ResourceManager.main.mixer;
            layerSource.PlayScheduled(AudioSettings.dspTime);
            sources.Add(layerSource);
        }
    }
}
