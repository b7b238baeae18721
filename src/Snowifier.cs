/*
 * At start, runs DoSnow on every SnowyObject in the scene and then removes each one's component.
 */
using UnityEngine;

public class Snowifier : MonoBehaviour
{
    void Start()
    {
        foreach(SnowyObject snowy in FindObjectsOfType<SnowyObject>())
        {
            snowy.DoSnow();
            if (snowy)
            {
                Destroy(snowy);
            }
        }
    }
}
