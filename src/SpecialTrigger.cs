/*
 * Responds to Activate messages. When the id matches, it runs the action picked by action, using
 * text as a team name and number as a duration. Actions 1 and 2 enable all AIs and then walk every
 * object tagged "Body". Actions 3 and 4 finish the current mission and are skipped in debug mode.
 * Any other action value does nothing.
 */
using UnityEngine;

public class SpecialTrigger : MonoBehaviour
{
    [Header("Set the ID to the the same ID \n" +
        "as the zone or button you want this trigger \n" +
        "to get activated by, and action, number and \n" +
        "text according to this: \n" +
        "0: Do nothing\n" +
        "1: Kill any entity on the team TEXT\n" +
        "2: Ragdoll any entity on the team TEXT for NUMBER seconds\n" +
        "3: Finish current mission\n" +
        "4: Finish current mission, only if all enemies are dead")]
    public int id;
    public int action;
    public float number;
    public string text;

    public void Activate(int idd)
    {
        if(idd == id)
        {
            switch (action)
            {
                case 1:
                    GameManager.main.EnableAllAis();

                    // Every "Body"-tagged object has to carry a BodyScript, because the
                    // GetComponent result is used without a check.
                    foreach (GameObject bod in GameObject.FindGameObjectsWithTag("Body"))
                    {
                        // Requires an exact team match. Unlike action 2, an empty text does not
                        // select every team.
                        if (bod.GetComponent<BodyScript>().team == text)
                        {
                            bod.GetComponent<BodyScript>().Death();
                        }
                    }
                    break;
                case 2:
                    GameManager.main.EnableAllAis();

                    foreach (GameObject bod in GameObject.FindGameObjectsWithTag("Body"))
                    {
                        if(bod.GetComponent<BodyScript>().CanMove())
                        {
                            // A null or empty text ragdolls every body that can move, whatever its
                            // team.
                            if(string.IsNullOrEmpty(text) || bod.GetComponent<BodyScript>().team == text)
                            {
                                bod.GetComponent<BodyScript>().EnterHalfControl();
                                // shockTime is set after entering half control, so the ragdoll
                                // lasts number seconds.
                                bod.GetComponent<BodyScript>().shockTime = number;
                            }
                        }
                    }
                    break;
                case 3:
                    if (MissionManager.main && !GameManager.main.debugMode)
                    {
                        
                        MissionManager.main.FinishMission();
                    }
                    break;
                case 4:
                    // Finishes the mission only once the kill count reaches the total enemy count.
                    if (MissionManager.main && !GameManager.main.debugMode && MissionManager.main.killAmount >= MissionManager.main.totalEnemyCount)
                    {
                        MissionManager.main.FinishMission();
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
