using UnityEngine;
using UnityEngine.Audio;

namespace DigitalRuby.RainMaker
{
    /// <summary>
    /// Create one of these in your own code to create a looping audio source using any audio clip you want,
    /// as well as Play / Stop functionality
    /// </summary>
    public class LoopingAudioSource
    {
        /// <summary>
        /// Audio source, .Play and .Stop are supported as well as other playback functionality, just don't set .Loop to false,
        ///  this class will handle fading in and out as well as stopping when necessary
        /// </summary>
        public AudioSource AudioSource { get; private set; }

        /// <summary>
        /// The target volume the audio source will go to
        /// </summary>
        public float TargetVolume { get; private set; }

        /// <summary>
        /// Create a looping audio source
        /// </summary>
        /// <param name="script">MonoBehaviour to attach this audio source game object to</param>
        /// <param name="clip">Audio clip to play</param>
        /// <param name="mixer">Audio mixer</param>
        public LoopingAudioSource(MonoBehaviour script, AudioClip clip, AudioMixerGroup mixer)
        {
            // Each instance adds its own AudioSource, even if the game object already has one.
            AudioSource = script.gameObject.AddComponent<AudioSource>();
            if (mixer != null)
            {
                AudioSource.outputAudioMixerGroup = mixer;
            }
            AudioSource.loop = true;
            AudioSource.clip = clip;
            AudioSource.playOnAwake = false;
            // Starts silent and stopped. Play then fades in from zero.
            AudioSource.volume = 0.0f;
            AudioSource.Stop();
            TargetVolume = 1.0f;
        }

        /// <summary>
        /// Start playing this looping audio source
        /// </summary>
        /// <param name="targetVolume">The target volume</param>
        public void Play(float targetVolume)
        {
            // Restarts from zero only when not playing. Calling Play during a fade-out reverses
            // the fade without restarting the clip.
            if (!AudioSource.isPlaying)
            {
                AudioSource.volume = 0.0f;
                AudioSource.Play();
            }
            TargetVolume = targetVolume;
        }

        /// <summary>
        /// Stop playing this looping audio source
        /// </summary>
        public void Stop()
        {
            // Only sets the target volume. Update fades the volume out and stops the source.
            TargetVolume = 0.0f;
        }

        /// <summary>
        /// Update this looping audio source - call this in your Update method
        /// </summary>
        public void Update()
        {
            if (AudioSource.isPlaying)
            {
                // Each frame the volume moves deltaTime of the remaining gap toward the target. At
                // 0.02 seconds per frame, fading from 1 toward 0 gives 0.98. Without per-frame
                // calls there is no fade and no stop. The gap never closes exactly, so a fade to
                // zero stops once it is inaudible.
                if ((AudioSource.volume = Mathf.Lerp(AudioSource.volume, TargetVolume, Time.deltaTime)) < 0.001f && TargetVolume == 0.0f)
                {
                    AudioSource.Stop();
                }
            }
        }
    }
}
