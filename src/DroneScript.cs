/*
 * Flies a hovering enemy with forces. Once per second it scans a sightRange circle for a body, or
 * a living limb's body, of another team. Each physics step it tilts against its motion, steers
 * toward a swaying point near the target, and damps its velocity. With no target, its force
 * exactly cancels gravity. Hard hits knock fully controlled bodies into half control or damage the
 * drone, and health below zero kills it.
 */
using UnityEngine;

/// <summary>
/// Hovering enemy that hunts a body of another team from its scan and keeps itself upright.
/// </summary>
public class DroneScript : MonoBehaviour {
	Rigidbody2D rb;
	public string team = "badguys";
	public float health, maxHealth;
	public Sprite deadSprite;
	public GameObject [] deactiveOnDeath;
	public float forceMult;
	AudioSource source;
	BodyScript target;
	float checkTime;
	public float sightRange;
	float sine;
	public AudioClip impactSound, hitSound, breakSound;
	void Start () {
		rb = GetComponent<Rigidbody2D> ();
		source = GetComponent<AudioSource> ();
	}
	void FixedUpdate () {
		sine += Time.deltaTime * 4;
		checkTime -= Time.deltaTime;
		if (checkTime <= 0) {
			checkTime = 1;
			// The target is cleared before the scan, so the last match in overlap order wins, and
			// no match leaves it null.
			target = null;
			foreach (var c in Physics2D.OverlapCircleAll(transform.position, sightRange)) {
				// Bodies match without an alive check, while limbs must belong to a living body.
				if (c.GetComponent <BodyScript>() && c.GetComponent <BodyScript> ().team != team) {
					target = c.GetComponent <BodyScript> ();
				} else if (c.GetComponent <LimbScript>()) {
					if (c.GetComponent <LimbScript> ().body.isAlive) {
						if (c.GetComponent <LimbScript> ().body.team != team) {
							target = c.GetComponent <LimbScript> ().body;
						}
					}
				}
			}
		}
		// Maps 0–360 to -180..180 so the tilt can be compared with signed velocity; 350 becomes
		// -10.
		float angle = transform.eulerAngles.z;
		if (angle > 180) {
			angle -= 360;
		}
		// The torque aims the tilt at -2.5 × x velocity: moving right at 2 units/s, the drone
		// leans to -5 degrees.
		if ((-rb.velocity.x) * 2.5f < angle) {
			rb.AddTorque (-forceMult);
		} else {
			rb.AddTorque (forceMult);
		}
		rb.angularVelocity *= .98f;
		Vector2 propulsion;
		if (target) {
			// The sine term sways the aim up to 7 units either side of the target, with a period
			// of about 1.6 s.
			if (transform.position.x > target.transform.position.x + Mathf.Sin(sine) * 7) {
				propulsion = Vector2.left * forceMult * rb.mass;
			} else {
				propulsion = Vector2.right * forceMult * rb.mass;
			}
			// Two stacked lifts: below 0.9 units above the target it climbs at 1.7, below the
			// target at 2.7, plus more when falling faster than 5.
			if (transform.position.y < target.transform.position.y + .9f + Mathf.Sin(sine)) {
				propulsion += Vector2.up * rb.mass * forceMult * 1.7f;
			}
			if (transform.position.y < target.transform.position.y + Mathf.Sin(sine)) {
				propulsion += Vector2.up * rb.mass * forceMult * 1f;
			}
			if (rb.velocity.y < -5) {
				propulsion += Vector2.up * rb.mass * forceMult * 1f;
			}
		} else {
			propulsion = rb.mass * (-Physics2D.gravity);
		}
		rb.AddForce (propulsion);
		source.pitch = Mathf.Lerp (source.pitch, .6f + rb.velocity.magnitude * .1f, 3 * Time.deltaTime);
		rb.velocity *= .99f;
	}
	void OnCollisionEnter2D (Collision2D col) {
		// Only speed along the contact normal counts: a 10 units/s hit at 60 degrees to the normal
		// gives 5.
		float speed = Mathf.Abs((col.relativeVelocity.magnitude) * Mathf.Abs(Vector3.Dot(col.relativeVelocity.normalized, col.GetContact(0).normal)));
		if (col.gameObject.GetComponent <BodyScript>() && col.gameObject.GetComponent <BodyScript>().controlState == BodyScript.RagdollState.FullControl) {
			if (speed > 6) {
				col.gameObject.GetComponent <BodyScript>().lastMoveDir = Vector2.Lerp(col.gameObject.GetComponent <BodyScript>().lastMoveDir, rb.velocity, .5f);
				col.gameObject.GetComponent <BodyScript>().shockTime = 1f;
				col.gameObject.GetComponent <BodyScript>().EnterHalfControl();
				Sound.Play(hitSound, transform.position, false, true);
			}
		} else {
			if (!col.gameObject.GetComponent <LimbScript>()) {
				if (speed > 5) {
					Damage (speed * .8f);
					Sound.Play(impactSound, transform.position, false, true);
				}
			}
		}
	}
	public void Damage (float dmg) {
		health -= dmg;
		if (health < 0) {
			GetComponent <SpriteRenderer> ().sprite = deadSprite;
			foreach (var c in deactiveOnDeath) {
				c.SetActive (false);
			}
			source.Stop ();
			Sound.Play (breakSound, transform.position, false, true);
			Destroy (Instantiate (Resources.Load ("Spawnables/Shock"), transform), 20);
			Destroy (this);
		}
	}
}
