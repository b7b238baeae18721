/*
 * Ties the audio volume and post-process weight to the parent body's missing health. On death it
 * removes itself, raises the music intensity, saturation and contrast, and plays a 2D bass hit.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TutorialDistortion : MonoBehaviour
{
    AudioSource source;
    BodyScript body;
    Volume vol;
    // Start is called before the first frame update
    void Start()
    {
        source = GetComponent<AudioSource>();
        body = GetComponentInParent<BodyScript>();
        vol = GetComponent<Volume>();
    }

    // Update is called once per frame
    void Update()
    {
        source.volume = 1 - (body.health / body.maxHealth);
        // The weight is 0.16 at full health and rises to 0.56 at zero health.
        vol.weight = (1.4f - (body.health / body.maxHealth)) * 0.4f;
        if (!body.isAlive)
        {
            // Destroy is deferred until the end of the frame, so the effects below still run.
            Destroy(gameObject);

            NewMusicManager.main.intensity = 1;
            ScreenFXManager.main.bonusSat = 1;
            ScreenFXManager.main.contrastAmount += 100;

            Sound.Play(Resources.Load<AudioClip>("Sounds/deathBass"), Vector2.zero, true, false);
        }
    }
}
