/*
 * Plays the assigned clip at this object's position, randomly pitched, when a 2D joint on it
 * breaks.
 */
using UnityEngine;

public class SoundOnJointBreak : MonoBehaviour
{
    public AudioClip clip;

    private void OnJointBreak2D(Joint2D joint)
    {
        Sound.Play(clip, transform.position);
    }
}
