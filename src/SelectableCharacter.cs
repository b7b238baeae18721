/*
 * Serializable entry for one pickable character: name, prefab path, two descriptions and a sprite.
 */
using UnityEngine;

[System.Serializable]
public class SelectableCharacter
{
    public string name;
    public string prefabPath;
    [TextArea]
    public string loreDescription;
    [TextArea]
    public string gameplayDescription;
    public Sprite charSprite;
}
