using UnityEngine;

/// <summary>
/// The voice of a head.
/// </summary>
public class Chatter : MonoBehaviour
{
    public AudioClip scream;

    void Awake()
    {
        if (!scream)
        {
            scream = Resources.Load<AudioClip>("Sounds/scream");
        }
    }

    /// <summary>
    /// A living body screams from its head when a limb comes off.
    /// </summary>
    public void Dismembered()
    {
        BodyScript body = GetComponentInParent<BodyScript>();
        if (body && body.isAlive)
        {
            Sound.Play(scream, transform.position, false, true, transform);
        }
    }
}
