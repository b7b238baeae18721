/*
 * Music crossfader and one-shot sound helper. ChangeSongByType picks a random clip from the array
 * for the requested SongType and starts the ChangeSong coroutine. That coroutine swaps which of
 * the two AudioSources is current, starts the new clip, and while both are playing fades the new
 * one in and the old one out. Update switches between fight and ambience music based on time since
 * the last change and the player's health fraction. The static Play method spawns a temporary
 * GameObject per clip and destroys it once the clip ends.
 */
using System.Collections;
using UnityEngine;

public class Sound : MonoBehaviour
{

    public AudioSource Source1;
    public AudioSource Source2;

    private AudioSource currentSource;
    private AudioSource otherSource;

    public AudioClip[] Ambience;
    public AudioClip[] Fight;
    public AudioClip[] FightLow;
    public AudioClip[] AmbienceLow;
    public AudioClip[] Menu;
    public AudioClip[] Dead;

    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one reached through this field.
    /// </summary>
    public static Sound gameSound;

    public SongType currentPlayingSong;
    public float timeFromChanged;

    public enum SongType
    {
        Ambience,
        Fight,
        FightLow,
        AmbienceLow,
        Menu,
        Dead
    }

    public bool isInMenu;

    void Awake()
    {
        currentSource = Source1;
        otherSource = Source2;
        gameSound = this;
        if (!isInMenu)
        {
            ChangeSongByType(SongType.Ambience);
        }
        
    }

    public static float Play(AudioClip clip, Vector2 pos, bool twoDimensional = false, bool pitchShift = true, Transform follow = null, float volume = 1, float pitch = 1f)
    {
        if(clip != null)
        {
            GameObject obj = new GameObject("Quick Audio", typeof(AudioSource));
            AudioSource source = obj.GetComponent<AudioSource>();
            obj.transform.position = pos;
            // Setting z to the camera's z makes 3D falloff depend only on x/y distance.
            obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, Camera.main.transform.position.z);
            float adjustedPitch = 1;
            if (pitchShift)
            {
                // When pitchShift is on, the pitch argument is ignored and a random pitch from
                // 0.75 to 1.25 is used instead.
                adjustedPitch = source.pitch = UnityEngine.Random.Range(0.75f, 1.25f);
            }
            else
            {
                source.pitch = pitch;
            }
            if (follow)
            {
                obj.transform.SetParent(follow);
            }

            if (twoDimensional)
            {
                source.spatialBlend = 0;
            }
            else
            {
                source.spatialBlend = 1;
            }

            source.dopplerLevel = 0;

            source.outputAudioMixerGroup = ResourceManager.main.mixer;

            source.volume = volume;



            source.PlayOneShot(clip);
            // A higher pitch plays faster, so the lifetime is the length divided by the pitch. For
            // example, a 2 s clip at pitch 1.25 lasts 1.6 s.
            Destroy(obj, (clip.length / adjustedPitch));
            // Callers get that playback duration back. A null clip returns 0 and creates nothing.
            return (clip.length / adjustedPitch);
        }

        return 0;
    }

    public bool IsChanging()
    {
        // True only while both sources play, which happens just during a crossfade.
        return (Source1.isPlaying && Source2.isPlaying);
    }

    private void Update()
    {

        timeFromChanged += Time.deltaTime;
        // Fight music falls back to ambience 10 seconds after the last change if health is at or
        // above 33%.
        if (currentPlayingSong == SongType.Fight && timeFromChanged > 10 && (PlayerScript.player.bodyScript.health / PlayerScript.player.bodyScript.maxHealth) >= 0.33f)
        {
            ChangeSongByType(SongType.Ambience);
        }

        if (currentPlayingSong == SongType.FightLow && timeFromChanged > 10)
        {
            ChangeSongByType(SongType.AmbienceLow);
        }

        // At or below 33% health, fight music switches straight to the low variant. This loop then
        // moves FightLow only to AmbienceLow and never back to the normal tracks.
        if (currentPlayingSong == SongType.Fight && (PlayerScript.player.bodyScript.health / PlayerScript.player.bodyScript.maxHealth) <= 0.33f)
        {
            ChangeSongByType(SongType.FightLow);
        }
    }

    public void ChangeSongByType(SongType type)
    {
        // Asking for the current type does not restart a playing song but still resets the timer,
        // so repeated fight calls keep fight music going. The level's first song starts here.
        if (type != currentPlayingSong || !currentSource.isPlaying)
        {
            currentPlayingSong = type;
            switch (type)
            {
                case SongType.Ambience:
                    // The integer Range excludes its upper bound, so any index in the array can be
                    // chosen. Each array needs at least one clip.
                    StartCoroutine("ChangeSong", Ambience[UnityEngine.Random.Range(0, Ambience.Length)]);
                    break;
                case SongType.Fight:
                    StartCoroutine("ChangeSong", Fight[UnityEngine.Random.Range(0, Fight.Length)]);
                    break;
                case SongType.AmbienceLow:
                    StartCoroutine("ChangeSong", AmbienceLow[UnityEngine.Random.Range(0, AmbienceLow.Length)]);
                    break;
                case SongType.FightLow:
                    StartCoroutine("ChangeSong", FightLow[UnityEngine.Random.Range(0, FightLow.Length)]);
                    break;
                case SongType.Menu:
                    StartCoroutine("ChangeSong", Menu[UnityEngine.Random.Range(0, Menu.Length)]);
                    break;
                case SongType.Dead:
                    StartCoroutine("ChangeSong", Dead[UnityEngine.Random.Range(0, Dead.Length)]);
                    break;
                default:
                    break;
            }
        }
        timeFromChanged = 0;
        
    }

    public IEnumerator ChangeSong(AudioClip song)
    {
        timeFromChanged = 0;
        if(currentSource == Source1)
        {
            currentSource = Source2;
            otherSource = Source1;
        }
        else
        {
            currentSource = Source1;
            otherSource = Source2;
        }

        currentSource.clip = song;
        currentSource.Play();

        // Each frame the new source gains deltaTime volume until it reaches 0.3, and the old one
        // loses deltaTime. Once the old one reaches 0 it is stopped, IsChanging turns false and
        // the loop ends.
        while (IsChanging())
        {
            if(currentSource.volume < 0.3f)
            {
                currentSource.volume += Time.deltaTime;
            }
            otherSource.volume -= Time.deltaTime;
            if(otherSource.volume <= 0)
            {
                otherSource.Stop();
            }
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }
}
