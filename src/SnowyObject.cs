/*
 * Adds a snow overlay sprite to an object when nothing solid is above it. DoSnow casts upward 60
 * units against the Ground layer and counts any other hit with no rigidbody, or a kinematic one,
 * as cover. If the object is uncovered, a child "Snow" sprite copies the flips, sorting layer and
 * tiled size of the object's renderer and draws one order above it. If it is covered, the
 * component removes itself. Start runs this only when the snow intensity is above 0.1.
 */
using UnityEngine;

public class SnowyObject : MonoBehaviour
{
    public Sprite snowSprite;

    public void DoSnow()
    {
        var hasStuffAbove = false;
        foreach (var hit in Physics2D.RaycastAll(transform.position, Vector2.up, 60, LayerMask.GetMask("Ground")))
        {
            if (hit.transform != transform)
            {
                // Dynamic rigidbodies such as loose props don't shield the object from snow; only
                // static or kinematic ground does.
                if (!hit.rigidbody || hit.rigidbody.isKinematic)
                {
                    hasStuffAbove = true;
                    break;
                }
            }
        }
        if (!hasStuffAbove)
        {
            var snowGO = new GameObject("Snow", typeof(SpriteRenderer));
            snowGO.transform.SetParent(transform);
            snowGO.transform.localPosition = Vector3.zero;
            snowGO.transform.localRotation = Quaternion.identity;
            snowGO.transform.localScale = Vector3.one;
            snowGO.GetComponent<SpriteRenderer>().sprite = snowSprite;
            snowGO.GetComponent<SpriteRenderer>().flipX = GetComponent<SpriteRenderer>().flipX;
            snowGO.GetComponent<SpriteRenderer>().flipY = GetComponent<SpriteRenderer>().flipY;
            // One order above the base sprite, so the snow draws over it.
            snowGO.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
            snowGO.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            snowGO.GetComponent<SpriteRenderer>().material = Resources.Load<Material>("BaseSpriteMaterial");
            // Tiled sprites get the same draw mode and size, so the snow spans the whole tiled
            // width and not just one tile.
            if (GetComponent<SpriteRenderer>().drawMode == SpriteDrawMode.Tiled)
            {
                snowGO.GetComponent<SpriteRenderer>().drawMode = SpriteDrawMode.Tiled;
                snowGO.GetComponent<SpriteRenderer>().size = GetComponent<SpriteRenderer>().size;
            }

        } else
        {
            Destroy(this);
        }
    }

    public void Start()
    {
        if (GameManager.main.snowIntensity > 0.1f)
        {
            DoSnow();
        } else
        {
            Destroy(this);
        }
    }

}
