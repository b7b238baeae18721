using UnityEngine;

/// <summary>
/// Level music on two sources: source plays the current clip, source2 fades out the previous one.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager main;
    public AudioSource source;
    public AudioSource source2;
    public AudioClip[] finishClips;
    public bool canchange = true;
    float fadeSpeed = 1;

    void Awake()
    {
        main = this;
        if (!source)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        if (!source2)
        {
            source2 = gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Crossfades to clip; speed is volume per second. Ignored while canchange is off.
    /// </summary>
    public void SwitchMusic(AudioClip clip, float speed)
    {
        if (!canchange)
        {
            return;
        }
        fadeSpeed = speed;
        AudioSource old = source;
        source = source2;
        source2 = old;
        source.clip = clip;
        source.loop = true;
        source.volume = 0;
        source.Play();
    }

    void Update()
    {
        // Real time, so the fade runs while time is slowed or stopped.
        source.volume = Mathf.MoveTowards(source.volume, 1, fadeSpeed * Time.unscaledDeltaTime);
        source2.volume = Mathf.MoveTowards(source2.volume, 0, fadeSpeed * Time.unscaledDeltaTime);
        if (source2.volume <= 0 && source2.isPlaying)
        {
            source2.Stop();
        }
    }
}
