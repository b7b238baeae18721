/*
 * Makes this object chase a point fixed in transConnect's frame, using a Rigidbody2D it adds to
 * itself, and hangs the first child's joints from that body. Start stores the point in
 * transConnect's local space and rewires the child joints. Each FixedUpdate then aims velocity at
 * the point, adds the connected body's velocity, and eases rotation toward transConnect's angle.
 * Start must run first, because rb, origOffset and connectRb are set only there.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustJoint : MonoBehaviour {
	Rigidbody2D rb;
	List<Joint2D> joints = new List<Joint2D> ();
	public Transform transConnect, scaleObj;
	public float updateSpeed;
	public Vector2 origOffset, oldPos, tdf;
	Rigidbody2D connectRb;
	void Start () {
		rb = gameObject.AddComponent <Rigidbody2D> ();
		rb.gravityScale = 0;
		rb.interpolation = RigidbodyInterpolation2D.Interpolate;
		rb.mass = 100;
		origOffset = transConnect.InverseTransformPoint (transform.position);
		oldPos = transConnect.TransformPoint (origOffset);
		var childJoints = transform.GetChild (0).GetComponents<Joint2D> ();
		foreach (var jo in childJoints) {
			jo.connectedBody = rb;
		}
		var childHinges = transform.GetChild (0).GetComponents<HingeJoint2D> ();
		foreach (var jo in childHinges) {
			// The anchor is the child's own anchor in this object's space, so the joint starts
			// with no gap and does not snap on the first step.
			jo.connectedAnchor = transform.InverseTransformPoint (transform.GetChild (0).TransformPoint (jo.anchor));
		}
		var childSprings = transform.GetChild (0).GetComponents<SpringJoint2D> ();
		foreach (var jo in childSprings) {
			jo.connectedAnchor = transform.InverseTransformPoint (transform.GetChild (0).TransformPoint (jo.anchor));
		}
		var allChildRB = transform.GetComponentsInChildren <Rigidbody2D> ();
		foreach (var rb in allChildRB) {
			rb.interpolation = RigidbodyInterpolation2D.Interpolate;
		}
		currentX = 1;
		joints.AddRange (transform.GetComponentsInChildren<Joint2D> ());
		connectRb = transConnect.GetComponentInParent <BodyScript>().GetComponent<Rigidbody2D> ();
	}
	float currentX = 1;
	void FixedUpdate () {
		var tf = (Vector2) transConnect.TransformPoint (origOffset) - oldPos;
		oldPos = transConnect.TransformPoint (origOffset);
		// This is a proportional pull: with updateSpeed 10 and a 0.1 unit gap, vec is 0.1 × 10 ×
		// 1.3 = 1.3 units/s.
		var vec = ((Vector2) transConnect.TransformPoint (origOffset) - (Vector2)transform.position) * updateSpeed * 1.3f;
		rb.velocity = vec + connectRb.velocity;
		// A negative x scale means facing the other way, so the target angle is turned by 180
		// degrees.
		if (scaleObj.localScale.x > 0) {
			rb.MoveRotation (Mathf.LerpAngle (transform.eulerAngles.z, transConnect.transform.eulerAngles.z, (4 * Time.fixedDeltaTime)));
		} else {
			rb.MoveRotation (Mathf.LerpAngle (transform.eulerAngles.z, transConnect.transform.eulerAngles.z-180, (4 * Time.fixedDeltaTime)));
		}
		if (rb.rotation > 360) {
			rb.rotation -= 360;
		}
		if (rb.rotation < -360) {
			rb.rotation += 360;
		}
		joints [0].transform.localScale = new Vector2 (1, scaleObj.localScale.x);
		tdf = tf;
	}
}
