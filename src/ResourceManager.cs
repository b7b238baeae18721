/*
 * Shares the audio mixer group, the interpolation setting and eye sprites through a static main,
 * and turns an entry speed into one of three splash sizes whose clip it loads by name.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ResourceManager : MonoBehaviour
{
    public static ResourceManager main;
    public AudioMixerGroup mixer;
    public bool interpolation = true;
    /// <summary>
    /// Eye sprites of each character kind, indexed by BodyScript.goreId.
    /// </summary>
    public Sprite[] characterEyes;

    public enum WaterEnterType
    {
        Small,
        Medium,
        Big
    }

    void Awake()
    {
        main = this;
    }

    public WaterEnterType SpeedToWaterEnterType(float speed)
    {
        if (speed < 5)
        {
            return WaterEnterType.Small;
        }
        // Below 5 is Small, 5 up to 12 is Medium and 12 or more is Big: a speed of 8 gives Medium.
        return speed < 12 ? WaterEnterType.Medium : WaterEnterType.Big;
    }

    public AudioClip SplashSound(WaterEnterType type)
    {
        // The enum name is appended, so Big loads "Sounds/splashBig".
        return Resources.Load<AudioClip>("Sounds/splash" + type);
    }
}
