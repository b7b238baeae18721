/*
 * One-shot marker. At start it takes a single collider within 0.2 units, calls SwitchDir(false) on
 * its BodyScript if it has one, and then destroys itself whether or not anything was found.
 */
using UnityEngine;

public class TurnAround : MonoBehaviour
{
    void Start()
    {
        var col = Physics2D.OverlapCircle(transform.position, 0.2f);
        if (col && col.GetComponent<BodyScript>())
        {
            col.GetComponent<BodyScript>().SwitchDir(false);
        }
        Destroy(gameObject);
    }
}
