/*
 * Serializable mission entry: display text, scene to load, unlock requirement.
 */
using UnityEngine;

[System.Serializable]
public class Mission
{

    public string name;
    [TextArea] public string description;
    public string sceneName;

    public int progressReq;

}
