using UnityEngine;

/// <summary>
/// Marks a levitating body; the Incinerator does not hide it once dead.
/// </summary>
public class LevitatorScript : MonoBehaviour
{
}
