using UnityEngine;

public class CrateScript : MonoBehaviour
{
    public float health = 10;
    bool broken;

    /// <summary>
    /// Received from hits, fire and explosions; at zero health the crate breaks.
    /// </summary>
    public void Damage(float dmg)
    {
        health -= dmg;
        if (health <= 0 && !broken)
        {
            broken = true;
            if (MissionManager.main)
            {
                MissionManager.main.CrateBreak();
            }
            Destroy(gameObject);
        }
    }
}
