using UnityEngine;

/// <summary>
/// Clips played in sync, lowest layer first.
/// </summary>
[System.Serializable]
public class Progression
{
    public AudioClip[] Clips;
}
