/*
 * Holds currentDamage, which decays by damageFall per second and is clamped at zero. Once it
 * exceeds damageReq, the limb is cut in a single frame: listed limbs are flagged, joints
 * destroyed, sprites swapped, body effects applied by limb type, and sound and gore spawned. The
 * component then removes itself, so this happens only once.
 */
using UnityEngine;

public class DismemberManager : MonoBehaviour {
	[Tooltip ("Current damage for dismemberment")]
	public float currentDamage;
	[Tooltip ("How much damage is lost per second")]
	public float damageFall;
	[Tooltip ("When current damage reaches this value, the dismemberment happens.")]
	public float damageReq;
	public LimbScript [] dismemberLimbs;
	public Joint2D [] dismemberJoint;
	public Sprite [] dismemberSprites;
	public SpriteRenderer [] dismemberRender;
	public BodyScript body;
	public bool lethal;
	public bool doDeHead;
	void Update () {
		currentDamage -= Time.deltaTime * damageFall;
		if (currentDamage < 0) {
			currentDamage = 0;
		}
		if (currentDamage > damageReq) {
			if (body.headTransform.GetComponent<Chatter>()) {
				body.headTransform.GetComponent <Chatter> ().Dismembered();
			}
			if (GetComponent <LimbScript>().limbType == 2) {
				body.dyingStateTreshold = body.maxHealth + 1;
				body.noLegs = true;
			}
			// For limbType 1, the weapon is stripped and the cut limbs are reparented to the
			// body's parent, so they no longer follow the body's transform.
			if (GetComponent <LimbScript>().limbType == 1) {
				body.weapon.Dismember ();
				body.DropWeapon();
				body.ChangeToUnarmed ();
				foreach (var c in dismemberLimbs) {
					c.transform.SetParent(body.transform.parent);
				}
			}
			foreach (var c in dismemberLimbs) {
				c.dismembered = true;
			}
			foreach (var c in dismemberJoint) {
				Destroy (c);
			}
			// Sprites pair with renderers by index, so dismemberSprites must be at least as long
			// as dismemberRender.
			for (int i = 0; i < dismemberRender.Length; i++) {
				dismemberRender [i].sprite = dismemberSprites [i];
			}
			if (lethal) {
				body.health = -1000;
			}
			if (!body.isRobot) {
				// Integer Random.Range excludes the upper bound, so clip 1, 2 or 3 is chosen.
				Sound.Play (Resources.Load <AudioClip> ("Sounds/dismember" + Random.Range (1, 4)), transform.position);
				Sound.Play (Resources.Load <AudioClip> ("Sounds/bloodDrip"), transform.position, false, false, body.transform);
				var splat = Instantiate(Resources.Load<GameObject>("Spawnables/BloodSplashGoreBleed"), transform.position, Quaternion.identity, transform);
				Destroy (splat, 10);
				if (lethal) {
					if (doDeHead) {
						// The bound is re-rolled on each pass: pass 0 always runs, and pass 1 runs
						// only on a roll of 2, giving one or two eye gibs.
						for (int i = 0; i < Random.Range(1, 3); i++) {
							var eye = Instantiate (Resources.Load ("Spawnables/EyeGib"), transform.position, Quaternion.identity) as GameObject;
							eye.GetComponent <ParticleSystem>().textureSheetAnimation.SetSprite(0, ResourceManager.main.characterEyes[body.goreId]);
						}
						// There is about a 10% chance of the intact brain gib; otherwise the
						// destroyed one spawns.
						if (Random.Range (0f, 1f) >= .9f) {
							Instantiate(Resources.Load("Spawnables/BrainGib"), transform.position, Quaternion.identity);
						} else {
							Instantiate (Resources.Load ("Spawnables/BrainDestroyGib"), transform.position, Quaternion.identity);
						}
					} else {
						Instantiate(Resources.Load("Spawnables/GutGib"), transform.position, Quaternion.identity);
					}
				}
			} else {
				Sound.Play (Resources.Load <AudioClip> ("Sounds/robotDismember"), transform.position);
			}
			body.DropFur();
			var gib = Instantiate (Resources.Load ("Spawnables/GoreChunk"), transform.position, Quaternion.identity) as GameObject;
			var main = gib.GetComponent <ParticleSystem>().main;
			main.startColor = body.bloodColor;
			Destroy (gib, 120);
			if (!GetComponent <LimbScript>().body.isRobot) {
				if (CameraFollow.cam) {
					// Only cuts within 4 units of the camera shake it and splash blood on screen.
					if (CameraFollow.cam.DistanceFromCam (transform.position) < 4) {
						CameraFollow.cam.AddRot(Random.Range (-2.5f, 2.5f));
						CameraFollow.cam.AddOffset(new Vector2(Random.Range (-.5f, .5f), Random.Range (-.5f, .5f)));
						CameraFollow.cam.CreateBloodSplat(transform.position, body.bloodColor);
					}
				}
			}
			if (doDeHead) {
				body.deHeaded = true;
			}
			// The body loses control either way: NoControl is re-entered, and any other state
			// drops to half control.
			if (body.controlState == BodyScript.RagdollState.NoControl) {
				body.EnterNoControl ();
			} else {
				body.EnterHalfControl();
			}
			// Removing the component, not the object, keeps the limb in place while stopping
			// further checks.
			Destroy (this);
		}
	}
}
