/*
 * Relays Activate messages: a matching id starts a desiredDelay countdown, and at zero every
 * Activateable-tagged object gets Activate with targetId. A repeat call during the countdown
 * restarts it.
 */
using UnityEngine;

public class DelayedTrigger : MonoBehaviour {
	public float desiredDelay;
	float curDelay;
	public int id, targetId;
	bool counting;
	void Update () {
		if (!counting) {
			return;
		}
		curDelay -= Time.deltaTime;
		if (curDelay < 0) {
			counting = false;
			var activateables = GameObject.FindGameObjectsWithTag ("Activateable");
			foreach (var activateable in activateables) {
				activateable.SendMessage ("Activate", targetId, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void Activate(int idd) {
		if (idd == id) {
			counting = true;
			curDelay = desiredDelay;
		}
	}
}
