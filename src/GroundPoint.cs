/*
 * Holds an id and a used flag for a point.
 */
using UnityEngine;

public class GroundPoint : MonoBehaviour {
    public int id;
    public bool used;
}
