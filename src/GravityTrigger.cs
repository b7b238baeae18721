/*
 * When activated with a matching id, sets both the 2D and 3D global gravity to this vector.
 */
using UnityEngine;

public class GravityTrigger : MonoBehaviour {
    public Vector2 gravity = new Vector2(0, -25);
    public int id;
    public void Activate(int idd) {
        if (idd == id) {
            Physics2D.gravity = gravity;
            Physics.gravity = gravity;
        }
    }
}
