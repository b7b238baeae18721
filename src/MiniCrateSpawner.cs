/*
 * Spawns spawnPrefab at this object's position once every spawnCool seconds, but only while its
 * SpriteRenderer is enabled and no other Ground-layer collider lies within 0.5 units.
 */
using UnityEngine;

public class MiniCrateSpawner : MonoBehaviour
{
    public float spawnCool;
    float curSpawnCool;
    public GameObject spawnPrefab;

    void Update()
    {
        curSpawnCool -= Time.deltaTime;
        // curSpawnCool starts at 0, so the first attempt happens on the first frame, and a
        // spawnCool of zero stops spawning entirely.
        if (curSpawnCool < 0 && spawnCool != 0)
        {
            curSpawnCool = spawnCool;
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 0.5f, LayerMask.GetMask("Ground"));
            bool nearBlock = false;
            foreach (Collider2D c in cols)
            {
                // This object's own collider is ignored, so it never blocks itself.
                if (c.gameObject != gameObject)
                {
                    nearBlock = true;
                }
            }
            if (!nearBlock && GetComponent<SpriteRenderer>().enabled)
            {
                Instantiate(spawnPrefab, transform.position, transform.rotation);
            }
        }
    }
}
