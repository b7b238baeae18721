/*
 * Tracks one mission's statistics and runs its ending. Start counts the enemies, meaning bodies
 * that are neither the player nor on the player's team. EnemyKilled updates the remaining count,
 * and Update advances the mission timer. FinishMission runs once. It turns the public shot and
 * damage counters into a performance score and a rank, saves progress and best rank to
 * PlayerPrefs, switches the music and fills the results screen. From then on Update moves the
 * camera through the after points with black fades until Return loads the level select scene.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start, so it is not set before this component's Start has run.
    /// </summary>
    public static MissionManager main;
    #region Statistics
    public int killAmount;

    public int totalEnemyCount;

    public TextMeshProUGUI killsText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI comboText;
    public TextMeshProUGUI missionCompleteText;

    #endregion

    public TextMeshProUGUI finalPtsText;
    public TextMeshProUGUI finalKillsText;
    public TextMeshProUGUI finalRankText;
    public TextMeshProUGUI finalToNextText;
    public TextMeshProUGUI timeText;

    public GameObject finishScreen;

    /// <summary>
    /// FinishMission appends the children of this object's second child to any points already
    /// listed, and the finish sequence cycles the camera through them.
    /// </summary>
    [SerializeField] private List<Transform> afterPoints = new List<Transform>();
    public Image blackImg;

    public bool finished;
    /// <summary>
    /// State of the post-finish camera tour: total time since finishing, time spent at the current
    /// point, and the index of that point.
    /// </summary>
    float finishTime;
    float curSeeTime;
    int curSeeIndex;

    public Color[] rankColors;

    Vector2 origComboTextPos;

    #region Save related
    /// <summary>
    /// Written to the "progress" pref only when it is higher than the stored value, so saved
    /// progress never goes down.
    /// </summary>
    public int progressToSet;
    public int missionIndexToLoad;
    #endregion

    #region Statistics related
    /// <summary>
    /// Advances with scaled time and keeps running after the finish, but the results screen reads
    /// it only once, inside FinishMission.
    /// </summary>
    float missionTimer;
    public int hitShots;
    public int missedShots;
    public int headShots;
    public float damageDealt;
    public float damageReceived;
    public TextMeshProUGUI damageText;
    public TextMeshProUGUI shotsText;
    public TextMeshProUGUI headshotsText;
    public TextMeshProUGUI performanceText;
    public TextMeshProUGUI ingameTimeText;
    #endregion
    private void Start()
    {
        main = this;
        // PlayerScript.player must already be set when this runs, because its team decides which
        // bodies count as enemies.
        foreach (BodyScript body in FindObjectsOfType(typeof(BodyScript)))
        {
            if (!body.isPlayer && body.team != PlayerScript.player.bodyScript.team)
            {
                totalEnemyCount++;
            }
        }
        killsText.text = "Enemies: " + (totalEnemyCount - killAmount).ToString() + "/" + totalEnemyCount.ToString();
        // Cleared at mission start; FinishMission later stores missionIndexToLoad under the same
        // key.
        PlayerPrefs.SetInt("levelPref", 0);
    }
    public void EnemyKilled()
    {
        // The label shows total minus kills, e.g. 10 enemies and 3 kills gives "Enemies: 7/10".
        killAmount++;
        killsText.text = "Enemies: " + (totalEnemyCount - killAmount).ToString() + "/" + totalEnemyCount.ToString();
    }
    public void Explosion()
    {

    }
    public void CrateBreak()
    {

    }
    private void Update()
    {
        // The finish sequence below uses unscaled time, so it keeps running when the time scale is
        // slowed or zero.
        missionTimer += Time.deltaTime;
        if (finished)
        {
            finishTime += Time.unscaledDeltaTime;
            missionCompleteText.color = Color.Lerp(missionCompleteText.color, new Color(1f, 1f, 1f, 0.6f), Time.unscaledDeltaTime);
            // For the first 0.5 s only the fade to black runs; after that the camera is placed on
            // the current after point, so afterPoints must hold at least one entry.
            if (finishTime > 0.5f)
            {
                Camera.main.transform.position = new Vector3(afterPoints[curSeeIndex].position.x, afterPoints[curSeeIndex].position.y, -4);
                curSeeTime += Time.unscaledDeltaTime;
                // At each point the black overlay fades out for 3 s, then fades in at 2 alpha per
                // second, and once it is opaque the next point is shown, wrapping back to index 0.
                if (curSeeTime > 3)
                {
                    blackImg.color = new Color(0, 0, 0, blackImg.color.a + Time.unscaledDeltaTime * 2);
                    if (blackImg.color.a >= 1)
                    {
                        curSeeTime = 0;
                        curSeeIndex++;
                        if (curSeeIndex >= afterPoints.Count)
                        {
                            curSeeIndex = 0;
                        }
                    }
                }
                else
                {
                    blackImg.color = new Color(0, 0, 0, blackImg.color.a - Time.unscaledDeltaTime * 2);
                }
            }
            else if (finishTime > 0)
            {
                // Alpha rises by 2 per second, so starting from 0 the screen is black after the
                // first 0.5 s.
                blackImg.color = new Color(0, 0, 0, blackImg.color.a + Time.unscaledDeltaTime * 2);
            }

            if (Input.GetKeyDown(KeyCode.Return))
            {
                SceneLoader.main.LoadScene("LevelSelect");
            }
        }
        else
        {
            // Rounded to whole seconds, e.g. 12.6 s shows "13s".
            ingameTimeText.text = Mathf.RoundToInt(missionTimer).ToString() + "s";
        }
        // Toggles the timer display at any time, before or after the finish.
        if (Input.GetKeyDown(KeyCode.Backslash))
        {
            ingameTimeText.gameObject.SetActive(!ingameTimeText.gameObject.activeSelf);
        }
    }
    /// <summary>
    /// Maps ranks 0 to 6 to D, C, B, A, S, U and X; any other value returns a fallback string.
    /// </summary>
    public static string IntToRank(int rank)
    {
        string rankName;
        switch (rank)
        {
            case 0:
                rankName = "D";
                break;
            case 1:
                rankName = "C";
                break;
            case 2:
                rankName = "B";
                break;
            case 3:
                rankName = "A";
                break;
            case 4:
                rankName = "S";
                break;
            case 5:
                rankName = "U";
                break;
            case 6:
                rankName = "X";
                break;
            default:
                rankName = "ass";
                break;
        }
        return rankName;
    }
    public void FinishMission()
    {
        // Later calls return here, so progress, scores and music change only once.
        if (finished)
        {
            return;
        }
        finished = true;
        int rank;
        // Requires at least two children; every child of child index 1 becomes an after point.
        foreach (Transform t in transform.GetChild(1))
        {
            afterPoints.Add(t);
        }
        blackImg.gameObject.SetActive(true);
        if (PlayerPrefs.GetInt("progress") < progressToSet)
        {
            PlayerPrefs.SetInt("progress", progressToSet);
        }
        PlayerScript.player.mainCanvas.gameObject.SetActive(false);
        PlayerScript.player.bodyScript.health = 99999;
        PlayerScript.player.bodyScript.maxHealth = 99999;
        PlayerScript.player.bodyScript.stamina = 99999;

        //Hide UI
        PlayerScript.player.crossLine.gameObject.SetActive(false);
        PlayerScript.player.missFinished = true;
        foreach (DismemberManager dm in PlayerScript.player.bodyScript.GetComponentsInChildren<DismemberManager>())
        {
            dm.damageReq = 99999;
        }
        // Update positions the camera itself from here on.
        CameraFollow.cam.active = false;

        //Final Screen
        finishScreen.SetActive(true);
        finalKillsText.text = killAmount.ToString() + "/" + totalEnemyCount.ToString() + " kills";
        rank = 0;
        // Both branches equal dealt / (dealt + received), e.g. 300 dealt and 100 received gives
        // 0.75; with no damage either way the ratio is 0.
        float damageRatio = damageDealt + damageReceived > 0 ? (damageDealt > damageReceived ? 1 - (damageReceived / (damageReceived + damageDealt)) : damageDealt / (damageReceived + damageDealt)) : (0);
        // Both branches equal hits / (hits + misses), e.g. 6 hits and 4 misses gives 0.6; with no
        // shots accuracy is 0.
        float accuracy = (hitShots + missedShots > 0 ? (hitShots > missedShots ? 1 - (missedShots / ((float)missedShots + hitShots)) : hitShots / ((float)missedShots + hitShots)) : (0));
        // With no hits this is a 0/0 float division, so the ratio is replaced by 1.
        float headshotRatio = ((float)headShots / hitShots);
        if (hitShots == 0)
        {
            headshotRatio = 1;
        }
        damageText.text = "Damage ratio: " + Mathf.RoundToInt(damageRatio * 100) + "%";
        shotsText.text = "Accuracy: " + Mathf.RoundToInt(accuracy * 100) + "%";
        headshotsText.text = "Headshot ratio: " + Mathf.RoundToInt(headshotRatio * 100) + "%";

        // Kill fraction scaled by a weighted sum clamped to 1. Weights total 1.98, so accuracy
        // 0.6, headshots 0.2 and damage ratio 0.5 already give 0.998. With 90% kills that makes 0.898,
        // rank B.
        float performance = (float)killAmount / totalEnemyCount;
        // If no enemies were counted and none killed, the kill fraction is 0/0, which is NaN;
        // every threshold test below then fails and the rank falls through to 4.
        performance *= Mathf.Clamp01((accuracy * 0.86f + headshotRatio * 0.26f + damageRatio * 0.86f));

        performanceText.text = "Total performance:" + Mathf.RoundToInt(performance * 100) + "%";
        // Thresholds: below 0.75 gives D, below 0.85 C, below 0.9 B, below 0.95 A, otherwise S.
        if (performance < 0.75f)
        {
            rank = 0;
            finalToNextText.text = "Your performance is undesirable.";
        }
        else if (performance < 0.85f)
        {
            rank = 1;
            finalToNextText.text = "You can do better.";
        }
        else if (performance < 0.9f)
        {
            rank = 2;
            finalToNextText.text = "Not terrible.";
        }
        else if (performance < 0.95f)
        {
            rank = 3;
            finalToNextText.text = "Not bad.";
        }
        else
        {
            rank = 4;
            finalToNextText.text = "Kill all for rank U\n& don't die twice";
        }
        // S is raised only if every counted enemy was killed and GameManager.main.swapAmount is
        // above zero; hardMode then decides between U and X.
        if (rank == 4 && killAmount >= totalEnemyCount && GameManager.main.swapAmount > 0)
        {
            if (!GameManager.main.hardMode)
            {
                rank = 5;
                finalToNextText.text = "Finish on brutal mode for rank X";
            }
            else
            {
                rank = 6;
                finalToNextText.text = "Well done.";
            }
        }
        // Finish music follows the rank: clip 0 for D and C, clip 1 for B, A and S, clip 2 for U
        // and X. NewMusicManager is told the mission finished only when a MusicManager exists.
        if (MusicManager.main)
        {
            if (MusicManager.main.source.mute)
            {
                MusicManager.main.source.mute = false;
                MusicManager.main.source2.mute = false;
            }
            if (rank < 2)
            {
                MusicManager.main.SwitchMusic(MusicManager.main.finishClips[0], 10);
                MusicManager.main.canchange = false;
            }
            else if (rank < 5)
            {
                MusicManager.main.SwitchMusic(MusicManager.main.finishClips[1], 10);
                MusicManager.main.canchange = false;
            }
            else
            {
                MusicManager.main.SwitchMusic(MusicManager.main.finishClips[2], 10);
                MusicManager.main.canchange = false;
            }
            NewMusicManager.main.finishedMission = true;
        }
        PlayerPrefs.SetInt("levelPref", missionIndexToLoad);
        // Stored as rank + 1, so even a D (1) beats the 0 that GetInt returns for a missing key; a
        // lower rank never overwrites a better one.
        if (PlayerPrefs.GetInt(SceneManager.GetActiveScene().name + "score") < rank + 1)
        {
            PlayerPrefs.SetInt(SceneManager.GetActiveScene().name + "score", rank + 1);
        }
        finalRankText.text = IntToRank(rank);
        // rankColors needs an entry for every rank from 0 to 6.
        finalRankText.color = rankColors[rank];
        // Rounded to one decimal, e.g. 83.47 s shows "83.5 seconds".
        timeText.text = (Mathf.Round(missionTimer * 10) / 10).ToString() + " seconds";
    }
}
