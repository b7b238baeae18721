/*
 * While active, sends Activate(targetId) to every "Activateable"-tagged object every cycleTime
 * seconds, with the first send after offset seconds. Its own Activate toggles active when it
 * receives its id, so other triggers can start and stop it.
 */
using UnityEngine;

public class TimedTrigger : MonoBehaviour
{
    public float cycleTime;
    private float curCycleTime;
    public int targetId;
    public int id;
    public float offset;

    public bool active = true;

    private void Start()
    {
        curCycleTime = offset;
    }

    private void Update()
    {
        if(!active)
        {
            return;
        }
        curCycleTime -= Time.deltaTime;
        if(curCycleTime <= 0)
        {
            // The timer is reset to the full cycle rather than carrying over any overshoot. A
            // cycleTime of 0 fires every frame.
            curCycleTime = cycleTime;
            foreach (GameObject g in GameObject.FindGameObjectsWithTag("Activateable"))
            {
                // Objects without an Activate method are skipped quietly.
                g.SendMessage("Activate", targetId, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void Activate(int idd)
    {
        if(idd == id)
        {
            active = !active;
        }
    }
}
