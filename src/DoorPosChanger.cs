/*
 * On a matching Activate id, moves point2 of every door whose id equals targetId to pos.
 */
using UnityEngine;

public class DoorPosChanger : MonoBehaviour {
	public int id, targetId;
	public Vector2 pos;
	public void Activate(int idd) {
		if (idd != id) {
			return;
		}
		var doors = FindObjectsOfType <DoorScript> ();
		foreach (var d in doors) {
			if (d.id == targetId) {
				d.point2.position = pos;
			}
		}
	}
}
