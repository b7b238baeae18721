using UnityEngine;

/// <summary>
/// Holds no code; it is only attached to mark objects.
/// </summary>
public class Flammable : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
