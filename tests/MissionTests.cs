/*
 * Tests mission flow and assorted small scene scripts by building objects in code, stepping the
 * engine frame by frame and checking text, scene names, time scale and saved prefs. Most tests use
 * the `Mission` helper: it sets up managers, a player and enemies, then adds the mission object.
 * The `Run` and `Key` helpers advance simulated time and input. Each test starts from the fresh
 * engine and seeded random state that `SceneTest` provides, and it fails at disposal if any
 * exception is still recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MissionTests : SceneTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Builds a playable mission with the player at the origin and `enemies` foes in a row at x =
    /// -30, -31 and so on. The `SceneLoader` object is needed for any scene change a test later
    /// checks.
    /// </summary>
    static MissionManager Mission(int enemies)
    {
        LevelBuilder.MakeManagers();
        LevelBuilder.MakePlayer(Vector2.zero, null);
        for (int i = 0; i < enemies; i++)
        {
            LevelBuilder.MakeEnemy(new Vector2(-30 - i, 0), null);
        }
        new GameObject("Loader", typeof(SceneLoader));
        return LevelBuilder.MakeMission();
    }

    [Fact]
    public void MissionCountsKillsAndFinishesOnceWithStatsRankMusicAndTour()
    {
        // Sets the pref read under "simpleMusic" before the music objects are created.
        PlayerPrefs.SetInt("simpleMusic", 1);
        MusicManager music = new GameObject("Music", typeof(MusicManager), typeof(NewMusicManager)).GetComponent<MusicManager>();
        // Only the first finish clip is set, and the test expects that clip to be playing after
        // the mission ends.
        music.finishClips = new[] { Resources.Load<AudioClip>("Sounds/lose"), null, null };
        MissionManager m = Mission(2);
        // A third enemy on the player team is not counted, so the total stays at 2.
        LevelBuilder.MakeEnemy(new Vector2(-40, 0), null, team: "player");
        Engine.Frame(0.02f);
        Assert.Equal("Enemies: 2/2", m.killsText.text);
        // A single death lowers the remaining count from 2 to 1.
        Object.FindObjectsOfType<AIScript>()[0].body.Death();
        Assert.Equal("Enemies: 1/2", m.killsText.text);
        music.SwitchMusic(Resources.Load<AudioClip>("Sounds/level"), 10);
        Run(2.1f);
        (m.hitShots, m.missedShots, m.headShots, m.damageDealt, m.damageReceived) = (9, 1, 3, 300, 100);
        // Damage ratio 300/(300+100) = 75%, accuracy 9/(9+1) = 90% and headshot ratio 3/9 = 33%
        // give the texts asserted below.
        m.FinishMission();
        // The second finish call after raising kills changes nothing, since the screen still
        // reports "1/2 kills" from the first call.
        m.killAmount = 2;
        m.FinishMission();
        Assert.True(m.finishScreen.activeSelf && PlayerScript.player.missFinished);
        // The time text "2.1 seconds" matches the 2.1 s run before finishing.
        Assert.Equal("1/2 kills|Damage ratio: 75%|Accuracy: 90%|Headshot ratio: 33%|Total performance:50%|D|Your performance is undesirable.|2.1 seconds",
            string.Join("|", new[] { m.finalKillsText, m.damageText, m.shotsText, m.headshotsText, m.performanceText, m.finalRankText, m.finalToNextText, m.timeText }.Select(t => t.text)));
        Assert.Equal(music.finishClips[0], music.source.clip);
        Run(0.6f);
        Assert.True(music.source.volume == 1 && !music.source2.isPlaying);
        // After the finish the camera is expected at (3, 2, -4).
        Assert.Equal(new Vector3(3, 2, -4), Camera.main.transform.position);
        // Return on the finish screen leaves for the level select.
        Engine.SetKey(KeyCode.Return, true);
        Engine.Frame(0.02f);
        Assert.Equal("LevelSelect", Scene);
    }

    [Fact]
    public void RankFollowsThresholdsAndSavedBestsOnlyRise()
    {
        MissionManager m = Mission(0);
        // Seven colours, one for each letter of "DCBASUX", so a rank's index in that string picks
        // its colour.
        m.rankColors = Enumerable.Range(0, 7).Select(i => new Color(i / 10f, 0, 0)).ToArray();
        Engine.Frame(0.02f);
        m.totalEnemyCount = 20;
        m.damageDealt = 1;
        // With 20 enemies: all 20 kills in hard mode give X; without hard mode, any weapon swap
        // gives U and none gives S; 19 kills is still S, and 18, 17, 15 and 14 give A, B, C and D.
        var cases = new[]
        {
            (20, true, 1, "X"), (20, false, 1, "U"), (20, false, 0, "S"), (19, false, 1, "S"),
            (18, false, 1, "A"), (17, false, 1, "B"), (15, false, 1, "C"), (14, false, 1, "D"),
        };
        for (int i = 0; i < cases.Length; i++)
        {
            // `progressToSet` falls from 9 with each case, and `finished` is reset so that every
            // case runs a full finish.
            var (kills, hard, swaps, rank) = cases[i];
            (m.killAmount, GameManager.main.hardMode, GameManager.main.swapAmount, m.progressToSet, m.finished) = (kills, hard, swaps, 9 - i, false);
            m.FinishMission();
            Assert.Equal(rank, m.finalRankText.text);
            Assert.Equal(m.rankColors["DCBASUX".IndexOf(rank)], m.finalRankText.color);
        }
        // With no shots recorded the texts read 0% accuracy and 100% headshot ratio.
        Assert.Equal("Accuracy: 0%|Headshot ratio: 100%", m.shotsText.text + "|" + m.headshotsText.text);
        // Progress stays at the first case's 9 and the scene's best score stays at 7 from the X
        // case, because later lower values are not saved.
        Assert.Equal(9, PlayerPrefs.GetInt("progress"));
        Assert.Equal(7, PlayerPrefs.GetInt("SampleScenescore"));
    }

    [Fact]
    public void MissionSelectLoadsOnlyListedMissionsWithinProgress()
    {
        new GameObject("Loader", typeof(SceneLoader));
        new GameObject("Select").AddComponent<MissionSelect>().missions = new List<Mission>
        {
            new Mission { sceneName = "One", progressReq = 1 }, new Mission { sceneName = "Two", progressReq = 2 },
        };
        PlayerPrefs.SetInt("progress", 1);
        Engine.Frame(0.02f);
        // Index 2 is past the two-entry list, and index 1 needs progress 2 when only 1 is saved,
        // so neither call changes the scene.
        MissionSelect.main.TryLoadMission(2);
        MissionSelect.main.TryLoadMission(1);
        Assert.Equal("SampleScene", Scene);
        MissionSelect.main.TryLoadMission(0);
        Assert.Equal("One", Scene);
    }

    [Fact]
    public void ViolenceScreenFadesWaitsForAKeyThenLoadsLevelSelect()
    {
        Image img = LevelBuilder.Make<Image>("Black");
        img.gameObject.AddComponent<ViolenceScreen>().img = img;
        // After one second with no key pressed the image is fully transparent.
        Run(1);
        Assert.Equal(0, img.color.a);
        Engine.SetKey(KeyCode.Space, true);
        Run(0.6f);
        // A key press starts a fade back in; after 0.6 s alpha has reached 0.9 and the scene has
        // not changed yet.
        Assert.Equal(0.9f, img.color.a, 2);
        Assert.Equal("SampleScene", Scene);
        Run(0.1f);
        Assert.Equal("LevelSelect", Scene);
    }

    /// <summary>
    /// Builds the detector on an inactive object so its fields are assigned before Unity runs the
    /// component's startup callbacks, then activates it.
    /// </summary>
    static ErrorDetector Detector()
    {
        GameObject go = new GameObject("Errors", typeof(AudioSource));
        go.SetActive(false);
        ErrorDetector d = go.AddComponent<ErrorDetector>();
        d.image = LevelBuilder.Make("Popup", Vector2.zero, go.transform);
        d.image.SetActive(false);
        d.errorText = LevelBuilder.Make<TextMeshProUGUI>("Error", go.transform);
        d.flavorText = LevelBuilder.Make<TextMeshProUGUI>("Flavor", go.transform);
        d.flavorTexts = new[] { "oops" };
        d.errorSounds = new[] { Resources.Load<AudioClip>("Sounds/error") };
        go.SetActive(true);
        return d;
    }

    /// <summary>
    /// Holds the key for exactly one frame and releases it, so the next frame does not see it as
    /// still held.
    /// </summary>
    static void Key(KeyCode key)
    {
        Engine.SetKey(key, true);
        Engine.Frame(0.02f);
        Engine.SetKey(key, false);
    }

    /// <summary>
    /// Throws from every `Update`, so an exception is logged on each frame while the object exists.
    /// </summary>
    class Thrower : MonoBehaviour
    {
        void Update() => throw new InvalidOperationException("boom");
    }

    [Fact]
    public void ErrorDetectorShowsTheFirstErrorPausesCopiesClosesAndRestarts()
    {
        ErrorDetector d = Detector();
        LevelBuilder.MakeManagers();
        LevelBuilder.MakePlayer(Vector2.zero, null);
        Engine.Frame(0.02f);
        // Plain logs and warnings must not open the popup.
        Debug.Log("note");
        Debug.LogWarning("careful");
        Assert.False(d.image.activeSelf);
        GameObject thrower = new GameObject("Thrower", typeof(Thrower));
        Engine.Frame(0.02f);
        // This later error does not replace the text of the first error shown.
        Debug.LogError("later");
        float time = Time.time;
        Run(0.5f);
        // The game clock does not move while the popup has time scaled to zero.
        Assert.Equal(time, Time.time);
        Assert.True(d.image.activeSelf && d.GetComponent<AudioSource>().isPlaying);
        Assert.StartsWith("InvalidOperationException: boom\n\n", d.errorText.text);
        Assert.Contains("at MissionTests.", d.errorText.text);
        Assert.Equal("oops", d.flavorText.text);
        Assert.Equal(0, Time.timeScale);
        // C copies the error text to the clipboard, and semicolon closes the popup and restores
        // time.
        Key(KeyCode.C);
        Assert.Equal(d.errorText.text, GUIUtility.systemCopyBuffer);
        Key(KeyCode.Semicolon);
        Assert.True(!d.image.activeSelf && Time.timeScale == 1);
        // The same error again does not reopen it.
        Engine.Frame(0.02f);
        // Removing the thrower and clearing the recorded exceptions stops the base class's
        // disposal check from failing on the deliberate errors.
        Object.Destroy(thrower);
        exceptions.Clear();
        Assert.False(d.image.activeSelf);
        // A new error opens the popup again.
        Debug.LogError("fresh");
        Assert.True(d.image.activeSelf);
        d.Restart();
        // A second detector created after `Restart` is removed, leaving only the first one, closed
        // and with time running.
        Detector();
        Engine.Frame(0.02f);
        Assert.Equal(new[] { d }, Object.FindObjectsOfType<ErrorDetector>());
        Assert.True(!d.image.activeSelf && Time.timeScale == 1);
    }

    [Fact]
    public void DiscordButtonOpensTheInvite()
    {
        string logged = null;
        // Records the last log message, which is where the button's URL request is expected to
        // show up.
        Application.logMessageReceived += (c, s, t) => logged = c;
        new GameObject("Button").AddComponent<DiscordButton>().ButtonPressed();
        Assert.Equal("OpenURL: https://discord.gg/exampleinvite", logged);
    }

    [Fact]
    public void SpawnIconsSelectAndShowTheirTextWhileAnyIsHovered()
    {
        LevelEditor ed = new GameObject("Editor").AddComponent<LevelEditor>();
        ed.hoverText = LevelBuilder.Make<TextMeshProUGUI>("Hover");
        SpawnIcon a = new GameObject("A").AddComponent<SpawnIcon>(), b = new GameObject("B").AddComponent<SpawnIcon>();
        (a.descrption, b.spawnString, b.descrption) = ("A box", "Barrel", "Explodes");
        // While any icon is hovered, the text shows the description of the icon entered last; once
        // none is hovered it is empty.
        a.OnPointerEnter(null);
        b.OnPointerEnter(null);
        a.OnPointerExit(null);
        Assert.Equal("Explodes", ed.hoverText.text);
        b.OnPointerExit(null);
        Assert.Equal("", ed.hoverText.text);
        // Clicking sets the editor's selected object to the icon's spawn string.
        b.Clicked();
        Assert.Equal("Barrel", ed.selectedObj);
    }

    [Fact]
    public void NameReaderPicksNamesOfTheSpeciesOrItsFallback()
    {
        // Forty draws for "robot" produce exactly three distinct names; a species with no list
        // returns the fixed fallback line.
        Assert.Equal("Bolt,Servo,Unit-7", string.Join(",", Enumerable.Range(0, 40).Select(_ => NameReader.RandomName("robot")).Distinct().OrderBy(n => n)));
        Assert.Equal("GLITCH GOD 3000 HAS ACTIVATED HIS HOLY SPELL", NameReader.RandomName("dragon"));
    }

    [Fact]
    public void FadersFadeOrShrinkAndRemoveThemselves()
    {
        SpriteRenderer sr = LevelBuilder.Make("Flash", Vector2.zero, null, typeof(SpriteRenderer), typeof(DelIfTimeScale)).GetComponent<SpriteRenderer>();
        TextMeshPro tip = LevelBuilder.Make("Tip", Vector2.zero, null, typeof(TextMeshPro), typeof(SwapTipScript)).GetComponent<TextMeshPro>();
        GameObject wep = LevelBuilder.Make("Wep", Vector2.zero, null, typeof(WepDestroyer));
        // After 0.3 s the weapon has shrunk to 0.1 of its height, and by 0.4 s it has been
        // destroyed.
        Run(0.3f);
        Assert.Equal(0.1f, wep.transform.localScale.y, 3);
        Run(0.1f);
        Assert.False(wep);
        Assert.Equal(0.9f, tip.color.a, 3);
        // At a time scale of 0.01 the flash does not fade at all over 0.6 s.
        Time.timeScale = 0.01f;
        Run(0.6f);
        Assert.Equal(1, sr.color.a);
        Time.timeScale = 1;
        // At normal speed alpha falls from 1 to 0.4 in 0.3 s, and the object is gone after another
        // 0.3 s.
        Run(0.3f);
        Assert.Equal(0.4f, sr.color.a, 3);
        Run(0.3f);
        Assert.False(sr);
    }

    [Fact]
    public void RotateTurnsCounterclockwiseByDegrees()
    {
        // A 90-degree turn maps (1, 2) to (-2, 1), which is counterclockwise.
        Assert.True(new Vector2(1, 2).Rotate(90) == new Vector2(-2, 1));
    }
}
