/*
 * A single persistent object listens to Unity's log stream and turns any message that is not a
 * plain Log or a Warning into a popup. The popup shows the message and stack trace, random flavor
 * text and a random sound, and it freezes time. While the popup is active, Update keeps time
 * frozen, C copies the text and Semicolon closes it. Close and Restart set time back to normal
 * speed.
 */
using UnityEngine;
using TMPro;

using UnityEngine.SceneManagement;

public class ErrorDetector : MonoBehaviour
{
    public GameObject image;
    public TextMeshProUGUI errorText;
    public TextMeshProUGUI flavorText;

    public string[] flavorTexts;
    string lastLog;
    public static ErrorDetector main;

    public AudioClip[] errorSounds;
    /// <summary>
    /// The first instance subscribes to the log event and survives scene loads. Any later copy,
    /// such as the one a reloaded scene brings, destroys itself, so HandleLog is registered only
    /// once.
    /// </summary>
    void Awake(){
        if(!main){
            Application.logMessageReceived += HandleLog;
            main = this;
            DontDestroyOnLoad(gameObject);
        }else{
            Destroy(gameObject);
        }
    }

    public void Close(){
        image.SetActive(false);

        Time.timeScale = 1;

        if(GameManager.main){
            GameManager.main.paused = false;
        }
    }

    /// <summary>
    /// This object survives the reload, so the popup has to be hidden here or it would stay up in
    /// the new scene.
    /// </summary>
    public void Restart(){
        Time.timeScale = 1;
        image.SetActive(false);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void CopyToClipboard(){
        GUIUtility.systemCopyBuffer = errorText.text;
    }

    void Update()
    {
        if(image.activeSelf){

            // Time is forced back to zero every frame while the popup is open, so no other code
            // can resume time until Close or Restart runs.
            Time.timeScale = 0;
            Cursor.visible = true;

            if(Input.GetKeyDown(KeyCode.C)){
                CopyToClipboard();
            }

            if(Input.GetKeyDown(KeyCode.Semicolon)){
                Close();
            }
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type) {
        if(logString.Contains("Error executing result (An invalid seek position was passed to this function. )")){
            return;
        }else if(image.activeSelf){
            return;
        }
        else if(type == LogType.Warning){
            return;
        }
        else if(type == LogType.Log){
            return;
        }
        else{

            // An error whose message and stack trace match the last one shown does not reopen the
            // popup, even after it was closed. A different error replaces lastLog.
            if(lastLog != logString + "\n\n" + stackTrace){
                image.SetActive(true);
                Time.timeScale = 0;
                // Keeps ScreenFXManager from easing time back while the popup shows.
                if(GameManager.main){
                    GameManager.main.paused = true;
                }
                errorText.text = logString + "\n\n" + stackTrace;
                lastLog = errorText.text;
                // flavorTexts and errorSounds must be non-empty. The integer Random.Range excludes
                // its upper bound, so the index runs from 0 to Length-1.
                flavorText.text = flavorTexts[Random.Range(0,flavorTexts.Length)];
                GetComponent<AudioSource>().clip = errorSounds[Random.Range(0,errorSounds.Length)];
                GetComponent<AudioSource>().Play();
                
            }
            
        
        }
    }
}
