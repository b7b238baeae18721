/*
 * Moves a door between point1 and point2 by setting its Rigidbody2D velocity each physics step;
 * followingFirstPoint picks the target, and Activate with a matching id flips it. A looping source
 * plays while the door moves, and the end sound plays once on arrival.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody2D), typeof (AudioSource))]
public class DoorScript : MonoBehaviour {
	public Transform point1, point2;
	public bool followingFirstPoint;
	public float speed;
	Rigidbody2D rb;
	AudioSource source;
	public int id;
	public AudioClip startSound, endSound;
	bool hasStopped;
	void Awake () {
		rb = GetComponent<Rigidbody2D> ();
		source = GetComponent<AudioSource> ();
		source.Play ();
	}
	void FixedUpdate () {
		if (followingFirstPoint) {
			// The arrival tolerance scales with speed: at speed 4 the door snaps to the point once
			// within 0.2 units.
			if ((point1.position - transform.position).magnitude < speed * .05f) {
				if (!hasStopped) {
					transform.position = point1.position;
					hasStopped = true;
					source.Stop ();
					Sound.Play(endSound, transform.position, false, false, transform);
					rb.velocity = Vector2.zero;
				}
			} else {
				if (!hasStopped) {
					rb.velocity = (point1.position - transform.position).normalized * speed;
				} else {
					// If the target moves away after the door has stopped, for example through
					// DoorPosChanger, movement restarts with its sounds.
					StartMoving ();
				}
			}
		} else {
			if ((point2.position - transform.position).magnitude < speed * .05f) {
				if (!hasStopped) {
					transform.position = point2.position;
					hasStopped = true;
					source.Stop ();
					Sound.Play(endSound, transform.position, false, false, transform);
					rb.velocity = Vector2.zero;
				}
			} else {
				if (!hasStopped) {
					rb.velocity = (point2.position - transform.position).normalized * speed;
				} else {
					StartMoving ();
				}
			}
		}
	}
	public void Activate(int idd) {
		if (idd == id) {
			followingFirstPoint = !followingFirstPoint;
			hasStopped = false;
			Sound.Play(startSound, transform.position, false, false, transform);
			source.Play ();
		}
	}
	public void StartMoving() {
		hasStopped = false;
		Sound.Play(startSound, transform.position, false, false, transform);
		source.Play();
	}
}
