/*
 * A trigger zone that deletes loose rigidbody objects on entry and hides dead non-player bodies
 * whose limbs enter. It also drains health and stamina from bodies and limbs that stay inside.
 */
using UnityEngine;

public class Incinerator : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D collision) {
        // Kinematic objects, bodies, limbs, vehicle parts and anything on the Cosmetic layer are
        // not destroyed by this branch.
        if (collision.GetComponent<Rigidbody2D>() && !collision.GetComponent<Rigidbody2D>().isKinematic && !collision.GetComponent<BodyScript>() && !collision.GetComponent<LimbScript>() && collision.gameObject.layer != LayerMask.NameToLayer("Cosmetic") && !collision.GetComponent<VehiclePart>()) {
            Destroy(collision.gameObject);
        }else if(collision.TryGetComponent(out LimbScript limb)) {
            // Living bodies, player bodies and bodies with a LevitatorScript are left alone; any
            // other body is deactivated rather than destroyed, after its child Chatter is removed.
            if (!limb.body.isAlive && !limb.body.isPlayer && !limb.body.GetComponent<LevitatorScript>()) {
                if (limb.body.GetComponentInChildren<Chatter>()) {
                    Destroy(limb.body.GetComponentInChildren<Chatter>());
                }
                limb.body.gameObject.SetActive(false);
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision) {
        if (collision.gameObject.GetComponent<BodyScript>()) {
            // Stay callbacks run with physics, so this drains 90 health per second from a body;
            // each limb inside drains its body separately at 20 per second.
            collision.gameObject.GetComponent<BodyScript>().health -= Time.fixedDeltaTime * 90;
            collision.gameObject.GetComponent<BodyScript>().stamina -= Time.fixedDeltaTime * 100f;
            collision.gameObject.GetComponent<BodyScript>().Damaged();
        }else if (collision.gameObject.GetComponent<LimbScript>()) {
            collision.gameObject.GetComponent<LimbScript>().body.health -= Time.fixedDeltaTime * 20;
            collision.gameObject.GetComponent<LimbScript>().body.stamina -= Time.fixedDeltaTime * 24f;
            collision.gameObject.GetComponent<LimbScript>().body.Damaged();
        }
    }
}
