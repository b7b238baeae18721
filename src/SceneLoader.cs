using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader main;

    void Awake()
    {
        main = this;
    }

    public void LoadScene(string name)
    {
        // The time scale is static and would carry a slow motion into the new scene.
        Time.timeScale = 1;
        SceneManager.LoadScene(name);
    }
}
