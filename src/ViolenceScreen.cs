/*
 * Fades a black overlay out at 1.5 alpha per second. Any key fades it back in, and once it is
 * fully opaque LevelSelect is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ViolenceScreen : MonoBehaviour
{
    bool clicked;

    public Image img;
    float fade = 1;
    void Update()
    {
        if (Input.anyKeyDown)
        {
            clicked = true;
        }

        if (clicked)
            fade += Time.deltaTime * 1.5f;
        else
            fade -= Time.deltaTime * 1.5f;

        fade = Mathf.Clamp01(fade);

        if (clicked && fade >= 1)
            SceneManager.LoadScene("LevelSelect");

        img.color = new Color(0,0,0,fade);
    }
}
