/*
 * Represents a weapon lying in the world, with a blinking ammo icon above it. PickupWeapon
 * rewrites this pickup into the weapon and ammo the body held in the same slot, then throws it out
 * from the hand or places it by the torso. AmmoGet drains the ammo into the body after pickupCool
 * expires. If the body already owns the preset, AmmoGet also removes this component and adds a
 * WepDestroyer.
 */
using UnityEngine;

public class DroppedWeapon : MonoBehaviour {
	public WeaponPreset stats;
	public int ammoAmount;
	public float pickupCool;
	SpriteRenderer ammoSprite;
	void Awake () {
		// The icon is a separate child, so it can stay upright and sort above most foreground
		// sprites.
		var ams = new GameObject ("myAmmo", typeof (SpriteRenderer));
		ams.transform.SetParent (transform);
		ammoSprite = ams.GetComponent <SpriteRenderer>();
		ammoSprite.sortingLayerName = "Foreground";
		ammoSprite.sortingOrder = 99999;
		if (stats && PlayerScript.player) {
			ammoSprite.sprite = PlayerScript.player.ammoImages [stats.ammoType];
		}
		ammoSprite.material = Resources.Load <Material> ("SpriteUnlitMat");
	}
	void Start () {
		if (ResourceManager.main.interpolation) {
			GetComponent<Rigidbody2D> ().interpolation = RigidbodyInterpolation2D.Interpolate;
		}
	}
	float soundcool;
	void Update () {
		pickupCool -= Time.deltaTime;
		soundcool -= Time.deltaTime;
		// The icon is re-placed 0.6 units above the weapon each frame with no rotation, so it does
		// not tumble with the weapon.
		ammoSprite.transform.position = transform.position + Vector3.up * .6f;
		ammoSprite.transform.rotation = Quaternion.identity;
		// Blinks with a 0.6 s period while ammo remains.
		if (ammoAmount > 0 && Mathf.PingPong (Time.time, .3f) > .15f) {
			ammoSprite.enabled = true;
		} else {
			ammoSprite.enabled = false;
		}
	}
	public void ChangeWeapon (WeaponPreset stat, int ammo) {
		if (stat != null) {
			ammoAmount = ammo;
			stats = stat;
			var spriter = GetComponent<SpriteRenderer> ();
			spriter.sprite = stats.sprite;
			// The collider spans the full texture in world units: a 64×32 texture at 32 pixels per
			// unit gives 2 × 1.
			GetComponent<BoxCollider2D> ().size = new Vector2 (spriter.sprite.texture.width / spriter.sprite.pixelsPerUnit, spriter.sprite.texture.height / spriter.sprite.pixelsPerUnit);
			if (PlayerScript.player) {
				ammoSprite.sprite = PlayerScript.player.ammoImages [stats.ammoType];
			}
		} else {
			// When PickupWeapon passes an empty slot, there is nothing left to drop, so the pickup
			// disappears.
			Destroy (gameObject);
		}
	}
	public void PickupWeapon (BodyScript body) {
		if (!body.IsConsc ()) {
			return;
		}
		// A reload in progress on the held weapon is cancelled before its slot is read.
		if (body.currentWeapon == stats.slot) {
			if (body.weapon.isReloading) {
				body.weapon.CancelReload();
			}
		}
		var storedWeapon = body.weapons [stats.slot];
		var ammo = body.weaponAmmos [stats.slot];
		pickupCool = .5f;
		ChangeWeapon (storedWeapon, ammo);
		ammoAmount = ammo;
		// If the slot is equipped, the dropped weapon leaves the hand at 6 units/s along its
		// facing; otherwise it appears 0.3 units behind the torso, turned 90 degrees.
		if (body.currentWeapon == stats.slot) {
			transform.position = body.weapon.transform.position;
			transform.rotation = body.weapon.transform.rotation;
			var rb = GetComponent <Rigidbody2D>();
			if (body.isRight) {
				rb.velocity = body.weapon.transform.right * 6;
				transform.localScale = new Vector2 (1, 1);
			} else {
				rb.velocity = -body.weapon.transform.right * 6;
				transform.localScale = new Vector2 (-1, 1);
			}
			rb.angularVelocity = Random.Range(-50f, 50f);
		} else {
			if (body.isRight) {
				transform.position = body.mainTorso.transform.position - body.mainTorso.transform.right * .3f;
				transform.localScale = new Vector2 (1, 1);
				transform.eulerAngles = body.mainTorso.transform.eulerAngles - new Vector3(0, 0, 90);
			} else {
				transform.position = body.mainTorso.transform.position + body.mainTorso.transform.right * .3f;
				transform.localScale = new Vector2 (-1, 1);
				transform.eulerAngles = body.mainTorso.transform.eulerAngles + new Vector3(0, 0, 90);
			}

		}
		if (body.isPlayer) {
			PlayerScript.player.BodyWeaponChanged();
			PlayerScript.player.BodyAmmoChanged();
		}
	}
	void OnCollisionEnter2D (Collision2D collision) {
		if (soundcool < 0) {
			if (collision.relativeVelocity.magnitude > 2) {
				soundcool = .25f;
				Sound.Play (Resources.Load <AudioClip> ("Sounds/gundrop" + Random.Range (1, 9)), transform.position, false, true);
			}
		}
	}
	public void AmmoGet (BodyScript body) {
		if (pickupCool < 0) {
			// If the body already owns this preset, the ammo is taken and the weapon becomes a
			// spent prop; otherwise only the ammo is taken, and the weapon can still be picked up.
			if (body.weapons.Contains (stats)) {
				ammoSprite.enabled = false;
				if (ammoAmount > 0) {
					body.ammoAmount [stats.ammoType] += ammoAmount;
					Sound.Play (Resources.Load <AudioClip> ("Sounds/SmgReload1"), transform.position);
				}
				body.OnAmmoChanged.Invoke ();
				Destroy (this);
				gameObject.AddComponent <WepDestroyer>();
				GetComponent <SpriteRenderer>().sprite = stats.magExtractedSprite;
			} else {
				if (ammoAmount > 0) {
					body.ammoAmount [stats.ammoType] += ammoAmount;
					ammoAmount = 0;
					Sound.Play (Resources.Load <AudioClip> ("Sounds/SmgReload1"), transform.position);
					if (body.isPlayer) {
						PlayerScript.player.BodyWeaponChanged ();
						PlayerScript.player.BodyAmmoChanged ();
					}
					GetComponent <Rigidbody2D>().AddForce(new Vector2(Random.Range (-1.5f, 1.5f), Random.Range (-1.5f, 1.5f)), ForceMode2D.Impulse);
					GetComponent <Rigidbody2D>().AddTorque(Random.Range (-1.5f, 1.5f), ForceMode2D.Impulse);
					GetComponent <SpriteRenderer>().sprite = stats.magExtractedSprite;
				}
			}
		}
	}
}
