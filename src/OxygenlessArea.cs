/*
 * Each physics step, any body or critical limb inside this trigger has its body's forcedOxyLoss
 * set to 30.
 */
using UnityEngine;

public class OxygenlessArea : MonoBehaviour
{
    private void OnTriggerStay2D(Collider2D collision)
    {
        BodyScript body;
        if (collision.TryGetComponent(out body))
        {
            body.forcedOxyLoss = 30;
        }
        LimbScript limb;
        if (collision.TryGetComponent(out limb) && limb.isCritical)
        {
            limb.body.forcedOxyLoss = 30;
        }
    }
}
