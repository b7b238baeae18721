/*
 * Fades this text's alpha by 0.25 per scaled second and leaves RGB unchanged, so it goes from
 * fully opaque to invisible in 4 seconds.
 */
using TMPro;
using UnityEngine;

public class SwapTipScript : MonoBehaviour
{

    private void Update()
    {
        GetComponent<TextMeshPro>().color = new Color(
            GetComponent<TextMeshPro>().color.r, 
            GetComponent<TextMeshPro>().color.g, 
            GetComponent<TextMeshPro>().color.b, 
            GetComponent<TextMeshPro>().color.a - Time.deltaTime*0.25f);
    }
}
