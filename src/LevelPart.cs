using UnityEngine;

/// <summary>
/// One placed spawnable of a Level.
/// </summary>
[System.Serializable]
public class LevelPart
{
    public string name;
    public Vector2 position;
    public float rotation;
}
