/*
 * When Activate gets a matching id, collects the colliders inside the zone's box, using the
 * BoxCollider2D size and the z rotation. Each distinct BodyScript, whether hit directly or through
 * a LimbScript, is moved to teleportPoint. For the player it also recenters the camera, starts the
 * teleport screen effect and calls CheckDistance on every ObjectUnloader. Each moved body plays a
 * teleport sound at the destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeleportZone : MonoBehaviour
{

    public Transform teleportPoint;
    public int id;

    public void Activate(int idd)
    {
        if (id != idd)
        {
            return;
        }

        var cols = Physics2D.OverlapBoxAll(transform.position, GetComponent<BoxCollider2D>().size, transform.eulerAngles.z);
        List<BodyScript> teleportedBodies = new List<BodyScript>();
        foreach (var col in cols)
        {
            // A body is found both through its own collider and through its limbs; the list
            // stops it from being moved twice.
            if (col.TryGetComponent(out BodyScript bs) && !teleportedBodies.Contains(bs))
            {
                teleportedBodies.Add(bs);
                // Only the body's own transform is moved to the destination.
                bs.transform.position = teleportPoint.transform.position;
                if (bs.isPlayer)
                {
                    CameraFollow.cam.CenterToPlayer();
                    ScreenFXManager.main.Teleported();
                    foreach (ObjectUnloader item in FindObjectsOfType<ObjectUnloader>())
                    {
                        item.CheckDistance();
                    }
                }
                // pitchShift is false, so the sound plays at pitch 1.
                Sound.Play(Resources.Load<AudioClip>("Sounds/Teleport"), teleportPoint.position, false, false);
            }

            if (col.TryGetComponent(out LimbScript limb))
            {
                if (!teleportedBodies.Contains(limb.body))
                {
                    teleportedBodies.Add(limb.body);
                    limb.body.transform.position = teleportPoint.transform.position;
                    if (limb.body.isPlayer)
                    {
                        CameraFollow.cam.CenterToPlayer();
                        ScreenFXManager.main.Teleported();
                        foreach (ObjectUnloader item in FindObjectsOfType<ObjectUnloader>())
                        {
                            item.CheckDistance();
                        }
                    }
                    Sound.Play(Resources.Load<AudioClip>("Sounds/Teleport"), teleportPoint.position, false, false);
                }
            }
        }
    }
}
