/*
 * Loads a listed mission's scene only if its index is within the list and its progressReq does not
 * exceed the saved progress; otherwise it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionSelect : MonoBehaviour
{
    public List<Mission> missions;
    public static MissionSelect main;
    private void Start()
    {
        main = this;
    }
    public void TryLoadMission(int index)
    {
        if (index < missions.Count)
        {
            if (missions[index].progressReq <= PlayerPrefs.GetInt("progress"))
            {
                SceneLoader.main.LoadScene(missions[index].sceneName);
            }
        }
    }
}
