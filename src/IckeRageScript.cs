/*
 * While the body is on screen, raises its top speed, aim and reload multipliers as its stamina
 * drops.
 */
using UnityEngine;

public class IckeRageScript : MonoBehaviour {
    BodyScript body;
    float origSpeed;
    float origAim;
    float origReload;
    void Start() {
        body = GetComponent<BodyScript>();
        origSpeed = body.maxSpeed;
        origAim = body.aimSpeedMult;
        origReload = body.reloadSpeedMult;
    }
    void Update() {
        if (body.onScreen) {
            // At stamina 100 the start values hold; at stamina 50 each value is halfway to its
            // cap, e.g. speed is halfway to 13.5.
            body.maxSpeed = Mathf.Lerp(origSpeed, 13.5f, 1 - body.stamina * 0.01f);
            body.aimSpeedMult = Mathf.Lerp(origAim, 2.2f, 1 - body.stamina * 0.01f);
            body.reloadSpeedMult = Mathf.Lerp(origReload, 2.2f, 1 - body.stamina * 0.01f);
        }
    }
}
