/*
 * Records the body's base stats in Start. Each frame it applies water bonuses while the body is
 * alive and in water, and writes the recorded values back otherwise.
 */
using UnityEngine;

public class SharkEnemy : MonoBehaviour
{
    BodyScript body;

    float origMaxSpeed;
    float origAccel;
    [HideInInspector]
    public float origHealthRegen;
    float origAimspeed;
    float origReloadspeed;

    void Start()
    {
        body = GetComponent<BodyScript>();
        origMaxSpeed = body.maxSpeed;
        origAccel = body.runForce;
        origHealthRegen = body.healthRegen;
        origAimspeed = body.aimSpeedMult;
        origReloadspeed = body.reloadSpeedMult;
    }

    // Update is called once per frame
    void Update()
    {
        if (body.isAlive && body.isInWater)
        {
            // Run force becomes a flat 400, not a multiple of the recorded value, while aim and
            // reload speeds are scaled by 1.7.
            body.runForce = 400;
            body.healthRegen = origHealthRegen + 3;
            body.aimSpeedMult = origAimspeed * 1.7f;
            body.reloadSpeedMult = origReloadspeed * 1.7f;
            // Pinning oxygen at 30 every frame keeps it from running out underwater.
            body.oxygen = 30;
        } else
        {
            // The base values are rewritten every frame out of water, so other changes to these
            // body fields are overwritten.
            body.runForce = origAccel;
            body.healthRegen = origHealthRegen;
            body.aimSpeedMult = origAimspeed;
            body.reloadSpeedMult = origReloadspeed;
        }
    }
}
