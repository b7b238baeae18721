/*
 * Gives each grass sprite a random tint, alpha, draw order and facing at start. While it is
 * rendered, it tilts away from the motion of nearby rigidbodies and then eases back upright.
 */
using UnityEngine;

public class GrassScript : MonoBehaviour {
    SpriteRenderer sprite;
    float targetAngle;
    void Start() {
        sprite = GetComponent<SpriteRenderer>();
        float colOffset = Random.Range(-0.1f, 0.1f);
        sprite.color = new Color(sprite.color.r + colOffset, sprite.color.g + colOffset, sprite.color.b + colOffset, Random.Range(0.8f, 1));
        sprite.sortingOrder = Random.Range(-500, 500);
        sprite.flipX = Random.Range(0f, 1f) > 0.5f;
    }
    bool speedCheck;
    void OnWillRenderObject() {
        // This flips on every render call, so the overlap query runs only on every other call.
        speedCheck = !speedCheck;
        if (speedCheck) {
            Collider2D[] overlaps = new Collider2D[4];
            Physics2D.OverlapCircleNonAlloc(transform.position, 0.6f, overlaps);
            for (int i = 0; i < overlaps.Length; i++) {
                if (overlaps[i] && overlaps[i].attachedRigidbody) {
                    // A body moving right at 10 units/s gives -30 degrees, so the blade leans
                    // against the body's motion.
                    targetAngle = -overlaps[i].attachedRigidbody.velocity.x * 3;
                    break;
                }
            }
        }
        targetAngle = Mathf.Clamp(targetAngle, -80, 80);
        transform.eulerAngles = new Vector3(0, 0, Mathf.LerpAngle(transform.eulerAngles.z, targetAngle, 5 * Time.deltaTime));
        // The target decays toward zero each frame, so the blade straightens once nothing keeps
        // pushing it.
        targetAngle = Mathf.Lerp(targetAngle, 0, Time.deltaTime);
    }
}
