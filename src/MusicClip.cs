/*
 * Asset pairing an audio clip with its track name and start times.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MusicTrack", menuName = "Music Track", order = 1)]
public class MusicClip : ScriptableObject
{

    public AudioClip clip;
    public float[] startTimes;
    public string trackName;
}
