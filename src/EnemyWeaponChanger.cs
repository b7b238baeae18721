/*
 * On Start, finds bodies within 0.2 units and either gives each only the named weapon with a full
 * magazine, or empties every slot and makes it unarmed. A parent AIScript's start flags record the
 * choice, and then this marker deletes itself.
 */
using UnityEngine;

public class EnemyWeaponChanger : MonoBehaviour {
	public bool giveWeapon;
	public string wepName;
	void Start () {
		foreach (var c in Physics2D.OverlapCircleAll(transform.position, .2f)) {
			if (c) {
				if (c.TryGetComponent<BodyScript> (out BodyScript b)) {
					if (giveWeapon) {
						WeaponPreset weapon = LevelLoader.GetWeaponByName(wepName);
						// An unknown wepName leaves the body's weapons unchanged.
						if (weapon) {
							for (int i = 0; i < b.weapons.Count; i++) {
								b.weapons [i] = null;
								b.weaponAmmos [i] = 0;
							}
							b.weapons [weapon.slot] = weapon;
							b.weaponAmmos [weapon.slot] = weapon.magSize;
							b.ChangeWeapon (weapon.slot);
							if (b.GetComponentInParent <AIScript> ()) {
								b.GetComponentInParent <AIScript> ().randomizeWeaponOnStart = false;
							}
						}
					} else {
						if (b.GetComponentInParent <AIScript> ()) {
							b.GetComponentInParent <AIScript> ().startUnarmed = true;
						}
						for (int i = 0; i < b.weapons.Count; i++) {
							b.weapons [i] = null;
							b.weaponAmmos [i] = 0;
						}
						b.ChangeToUnarmed ();
					}
				}
			}
		}
		Destroy (gameObject);
	}
}
