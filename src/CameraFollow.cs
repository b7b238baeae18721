/*
 * Keeps the camera trailing the player's body, with a shake offset and roll layered on top that
 * decay back to zero in real time. LateUpdate rebuilds the transform each frame from the smoothed
 * followPos plus offset and rot, which AddOffset and AddRot push from outside and CenterToPlayer
 * snaps. Blood splats and screen cracks are sprites parented to the camera, each faded by its own
 * coroutine and then destroyed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Follows the player's body; shakes and screen overlays fade out over real time.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public static CameraFollow cam;
    public bool active = true;
    public float followSpeed = 5;
    public float shakeFade = 8;
    /// <summary>
    /// The smoothed follow point, kept apart from offset so shake is never folded into the follow
    /// and always decays away.
    /// </summary>
    Vector2 followPos;
    Vector2 offset;
    float rot;

    void Awake()
    {
        cam = this;
    }

    void Start()
    {
        followPos = transform.position;
    }

    void LateUpdate()
    {
        // Inactive, the camera is left to whoever moves it (the mission finish screen).
        if (!active)
        {
            return;
        }
        // The t passed to Lerp is frame time times shakeFade, so with shakeFade 8 at 60 fps each
        // frame keeps about 87% of the shake (1 - 8/60).
        offset = Vector2.Lerp(offset, Vector2.zero, Time.unscaledDeltaTime * shakeFade);
        rot = Mathf.Lerp(rot, 0, Time.unscaledDeltaTime * shakeFade);
        if (PlayerScript.player && PlayerScript.player.bodyScript)
        {
            // Scaled deltaTime, unlike the shake: in slow motion the follow slows too, and at time
            // scale 0 the camera stops following while shake still fades.
            followPos = Vector2.Lerp(followPos, PlayerScript.player.bodyScript.transform.position, Time.deltaTime * followSpeed);
        }
        transform.position = new Vector3(followPos.x + offset.x, followPos.y + offset.y, transform.position.z);
        transform.rotation = Quaternion.Euler(0, 0, rot);
    }

    public void CenterToPlayer()
    {
        // Snapping followPos as well keeps the next LateUpdate from easing back across the old
        // distance.
        followPos = PlayerScript.player.bodyScript.transform.position;
        transform.position = new Vector3(followPos.x, followPos.y, transform.position.z);
    }

    public void AddRot(float amount)
    {
        rot += amount;
    }

    public void AddOffset(Vector2 amount)
    {
        offset += amount;
    }

    public float DistanceFromCam(Vector2 pos)
    {
        return Vector2.Distance(pos, transform.position);
    }

    public void CreateBloodSplat(Vector2 pos, Color color)
    {
        CreateOverlay("Sprites/BloodSplat", pos, color, 2);
    }

    public void CreateScreenCrack()
    {
        CreateOverlay("Sprites/ScreenCrack", transform.position, Color.white, 4);
    }

    /// <summary>
    /// A sprite just in front of the camera, parented to it so it stays on the screen.
    /// </summary>
    void CreateOverlay(string sprite, Vector2 pos, Color color, float life)
    {
        var go = new GameObject("ScreenOverlay", typeof(SpriteRenderer));
        go.transform.SetParent(transform);
        go.transform.position = new Vector3(pos.x, pos.y, transform.position.z + 1);
        go.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        var sr = go.GetComponent<SpriteRenderer>();
        sr.sprite = Resources.Load<Sprite>(sprite);
        sr.color = color;
        sr.sortingLayerName = "Foreground";
        sr.sortingOrder = 1000;
        StartCoroutine(FadeOverlay(sr, life));
    }

    IEnumerator FadeOverlay(SpriteRenderer sr, float life)
    {
        Color c = sr.color;
        // The loop also ends if the renderer is destroyed early; alpha falls linearly, so with
        // life 2 and one second left it is half the starting alpha.
        for (float t = life; t > 0 && sr; t -= Time.unscaledDeltaTime)
        {
            sr.color = new Color(c.r, c.g, c.b, c.a * t / life);
            yield return null;
        }
        if (sr)
        {
            Destroy(sr.gameObject);
        }
    }
}
