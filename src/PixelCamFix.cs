/*
 * At startup, sets the pixel-perfect camera's reference resolution to a quarter of the screen
 * size.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class PixelCamFix : MonoBehaviour
{
    private void Start()
    {
        // A 1920x1080 screen gives a reference resolution of 480x270.
        GetComponent<PixelPerfectCamera>().refResolutionX = Mathf.RoundToInt(Screen.width * 0.25f);
        GetComponent<PixelPerfectCamera>().refResolutionY = Mathf.RoundToInt(Screen.height * 0.25f);
    }
}
