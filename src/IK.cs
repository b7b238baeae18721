using UnityEngine;

/// <summary>
/// Holds upper-arm, lower-arm and hand transforms, plus a scale value.
/// </summary>
public class IK : MonoBehaviour {
    public Transform armUp, armDown, hand;
    float scale = 1;
}
