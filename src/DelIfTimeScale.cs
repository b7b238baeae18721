/*
 * Waits 0.5 unscaled seconds, then fades the sprite's alpha by 2 per real second while timeScale
 * exceeds 0.05, and destroys the object at zero alpha; slow motion holds the fade.
 */
using UnityEngine;

public class DelIfTimeScale : MonoBehaviour {
	float existTime;
	void Update () {
		existTime += Time.unscaledDeltaTime;
		if (existTime > 0.5f && Time.timeScale > 0.05f) {
			GetComponent<SpriteRenderer> ().color = new Color (GetComponent<SpriteRenderer> ().color.r, GetComponent<SpriteRenderer> ().color.g, GetComponent<SpriteRenderer> ().color.b, GetComponent<SpriteRenderer> ().color.a - Time.unscaledDeltaTime * 2);
			if (GetComponent <SpriteRenderer> ().color.a <= 0) {
				Destroy (gameObject);
			}
		}
	}
}
