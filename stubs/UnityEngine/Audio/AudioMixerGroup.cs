// Stand-in for the Unity engine: AudioMixerGroup, an output of a mixer.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
