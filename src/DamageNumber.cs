/*
 * Rises at 5 units/s and eases toward zero speed each frame, then destroys itself once time (1.1 s
 * by default) runs out.
 */
using UnityEngine;

public class DamageNumber : MonoBehaviour {
	public float vel, time = 1.1f;
	public BodyScript body;
	public float value;
	void Start () {
		vel = 5;
	}
	void Update () {
		transform.position += Vector3.up * vel * Time.deltaTime;
		vel = Mathf.Lerp (vel, 0, Time.deltaTime * 5);
		time -= Time.deltaTime;
		if (time < 0) {
			Destroy (gameObject);
		}
	}
}
