using UnityEngine;

/// <summary>
/// A layered track for NewMusicManager: one progression plays at a time.
/// </summary>
[System.Serializable]
public class ProcTrack
{
    public Progression[] progressions;
    [Range(0, 1)]
    public float volume = 1;
}
