using UnityEngine;

/// <summary>
/// Serializable, so its fields can be saved with Unity objects or converted by JsonUtility.
/// </summary>
[System.Serializable]
public class Level {
    public float lightIntensity;
    public Color lightColor;
    public bool hasBackground;
    public LevelPart[] parts;
}
