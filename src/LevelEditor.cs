using TMPro;
using UnityEngine;

public class LevelEditor : MonoBehaviour
{
    public static LevelEditor main;
    public TextMeshProUGUI hoverText;
    /// <summary>
    /// How many spawn icons the pointer is over.
    /// </summary>
    public int hoverTextAmt;
    /// <summary>
    /// The spawnable chosen to place next.
    /// </summary>
    public string selectedObj;

    void Awake()
    {
        main = this;
    }

    public void SelectObj(string name)
    {
        selectedObj = name;
    }
}
