/*
 * Kills any body that enters directly or through an undismembered limb, and optionally forces its
 * first limb's dismemberment.
 */
using UnityEngine;

public class KillZone : MonoBehaviour {
    public bool gibHead;
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.GetComponent<LimbScript>() && !collision.GetComponent<LimbScript>().dismembered) {
            // Health is forced to -999, and then Damaged is called so the body reacts to the new
            // value.
            collision.GetComponent<LimbScript>().body.health = -999;
            collision.GetComponent<LimbScript>().body.Damaged();
            // The first limb's DismemberManager damage is set to 999999 only when gibHead is set.
            if (gibHead && collision.GetComponent<LimbScript>().body.limbs[0].TryGetComponent(out DismemberManager dismember)) {
                dismember.currentDamage = 999999;
            }
        }
        if (collision.GetComponent<BodyScript>()) {
            collision.GetComponent<BodyScript>().health = -999;
            collision.GetComponent<BodyScript>().Damaged();
            if (gibHead && collision.GetComponent<BodyScript>().limbs[0].TryGetComponent(out DismemberManager dismember)) {
                dismember.currentDamage = 999999;
            }
        }
    }
}
