using UnityEngine;

public class SurfaceType : MonoBehaviour
{
    /// <summary>
    /// Marks a collider's surface with a type that other scripts read.
    /// </summary>
    public SType type;
}
