/*
 * Tags a GameObject with a surface kind stored as an SType value.
 */
using UnityEngine;

public class SurfaceType : MonoBehaviour
{
    public SType type;
}
