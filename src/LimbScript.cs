using UnityEngine;

/// <summary>
/// One limb of a body: what kind it is, whether it is still attached, and the blood it sheds.
/// </summary>
public class LimbScript : MonoBehaviour
{
    public BodyScript body;
    public Rigidbody2D rb;
    // 1 is an arm, 2 a leg, anything else neither.
    public int limbType;
    // The head: hits here are critical.
    public bool isCritical;
    public bool dismembered;
    public DismemberPasser passer;

    void Awake()
    {
        if (!body)
            body = GetComponentInParent<BodyScript>();
        if (!rb)
            rb = GetComponent<Rigidbody2D>();
        if (!passer)
            passer = GetComponent<DismemberPasser>();
    }

    /// <summary>
    /// A drop of blood that falls from the limb and fades away.
    /// </summary>
    public void BloodDrop()
    {
        if (body.isRobot)
            return;
        GameObject drop = new GameObject("BloodDrop", typeof(SpriteRenderer), typeof(Rigidbody2D));
        drop.transform.position = transform.position;
        SpriteRenderer sprite = drop.GetComponent<SpriteRenderer>();
        sprite.sprite = Resources.Load<Sprite>("Spawnables/bloodDrop");
        sprite.color = body.bloodColor;
        drop.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-2f, 2f), Random.Range(1f, 4f));
        Destroy(drop, 2);
    }

    /// <summary>
    /// Splatters blood on the ground or wall behind the limb, seen along dir, if any is near.
    /// </summary>
    public void DoWallDrop(Vector2 dir)
    {
        if (body.isRobot)
            return;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, 4, LayerMask.GetMask("Ground"));
        if (!hit)
            return;
        GameObject splat = new GameObject("WallBlood", typeof(SpriteRenderer));
        SpriteRenderer sprite = splat.GetComponent<SpriteRenderer>();
        sprite.sprite = Resources.Load<Sprite>("BloodSplats/" + Random.Range(1, 4));
        sprite.color = body.bloodColor;
        if (hit.collider.TryGetComponent(out SpriteRenderer wall))
        {
            sprite.sortingLayerName = wall.sortingLayerName;
            sprite.sortingOrder = wall.sortingOrder + 1;
        }
        splat.transform.position = hit.point;
        splat.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        splat.transform.SetParent(hit.transform);
    }
}
