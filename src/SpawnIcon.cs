/*
 * Level editor palette button. Clicking passes spawnString to the editor's selection, and hovering
 * shows descrption in the editor's shared hover text.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SpawnIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string spawnString;
    public string descrption;

    public void Clicked()
    {
        LevelEditor.main.SelectObj(spawnString);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // hoverTextAmt counts the icons under the pointer. If enter and exit events from
        // neighbouring icons overlap, the text isn't cleared while another icon is still hovered.
        LevelEditor.main.hoverTextAmt++;
        LevelEditor.main.hoverText.text = descrption;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        LevelEditor.main.hoverTextAmt--;
        // The text is cleared only when the count returns to zero.
        if (LevelEditor.main.hoverTextAmt == 0) { 
            LevelEditor.main.hoverText.text = "";
        }

    }
}
