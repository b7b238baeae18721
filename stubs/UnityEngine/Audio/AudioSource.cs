// Stand-in for the Unity engine: AudioSource, silent; its play position follows the audio clock.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public AudioMixerGroup outputAudioMixerGroup;
        float volumeValue = 1f;
        float pitchValue = 1f;
        bool playing;
        // The clip position is startPosition seconds at dsp time startTime (later if scheduled), then advances by |pitch|.
        double startTime;
        double startPosition;
        double oneShotsEnd;

        public float volume
        {
            get => volumeValue;
            set => volumeValue = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => pitchValue;
            set
            {
                Rebase();
                pitchValue = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (playing && (clip == null || (!loop && Position() >= clip.length)))
                {
                    playing = false;
                }
                return playing || AudioSettings.dspTime < oneShotsEnd;
            }
        }

        public int timeSamples
        {
            get
            {
                if (clip == null)
                {
                    return 0;
                }
                double position = Position();
                position = loop ? position % clip.length : Math.Min(position, clip.length);
                return (int)(position * clip.frequency);
            }
            set
            {
                if (clip != null)
                {
                    Rebase();
                    startPosition = (double)value / clip.frequency;
                }
            }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        // Starts at the given dsp time (at once if that has passed); it counts as playing while it waits.
        public void PlayScheduled(double time)
        {
            playing = clip != null;
            startPosition = 0;
            startTime = Math.Max(time, AudioSettings.dspTime);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                oneShotsEnd = Math.Max(oneShotsEnd, AudioSettings.dspTime + clip.length / Math.Abs(pitchValue));
            }
        }

        public void Stop()
        {
            playing = false;
            startPosition = 0;
            oneShotsEnd = 0;
        }

        // A copy made by Instantiate is silent until played.
        internal override void ResetCopy()
        {
            Stop();
        }

        double Position()
        {
            double now = AudioSettings.dspTime;
            return playing && now > startTime ? startPosition + (now - startTime) * Math.Abs(pitchValue) : startPosition;
        }

        // Folds the time played so far into startPosition, so a new pitch or position counts from now.
        void Rebase()
        {
            double now = AudioSettings.dspTime;
            if (now > startTime)
            {
                startPosition = Position();
                startTime = now;
            }
        }
    }
}
