// Stand-in for the Unity engine: AudioSettings, the audio clock.
namespace UnityEngine
{
    public static class AudioSettings
    {
        // Seconds of unscaled time since start; time scale does not slow audio.
        public static double dspTime => Time.unscaledTime;
    }
}
