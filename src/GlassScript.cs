using UnityEngine;

public class GlassScript : MonoBehaviour {
    public float health = 30;
    public GameObject particleToSpawn;
    public Sprite shatterSprite;
    // Fire and vehicles send only the damage, so their mark sits at the pane's centre; bullets pass their hit point.
    public void Damage(float dmg) { Damage(dmg, transform.position); }
    /// <summary>
    /// Every hit leaves a shatter mark, even the one that breaks the glass; the mark is parented
    /// here, so it goes when the glass is destroyed.
    /// </summary>
    public void Damage(float dmg, Vector3 bulletPos) {
        health -= dmg;
        GameObject shatter = new("GlassShatter", typeof(SpriteRenderer));
        shatter.GetComponent<SpriteRenderer>().sprite = shatterSprite;
        shatter.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
        shatter.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        shatter.GetComponent<SpriteRenderer>().material = Resources.Load<Material>("BaseSpriteMaterial");
        shatter.transform.SetParent(transform);
        shatter.transform.rotation = transform.rotation;
        // Only the bullet's offset along the pane's own up axis is kept, so a mark sits at hit
        // height on the pane's centre line.
        shatter.transform.localPosition = Vector3.Project(transform.InverseTransformPoint(bulletPos), Vector3.up);
        if (health <= 0) {
            // The particle object is destroyed 20 seconds after spawning.
            Destroy(Instantiate(particleToSpawn, transform.position, transform.rotation), 20);
            Destroy(gameObject);
        }
    }
}
