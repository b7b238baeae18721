/*
 * Scene tests for audio and screen effects: each builds managers and a player through Level, adds
 * its own objects, advances time with Run and Engine.Frame, and asserts on what the components
 * then report. ScreenFXManager is walked through a kill, a teleport, a swap, a pause and a death;
 * NewMusicManager through layer volumes, a reshuffle, the skip key and the scary track; Sound
 * through a one-shot and health-driven level music. Each step starts from the state the last one
 * left, so their order matters.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;
using Object = UnityEngine.Object;

public class AudioTests : SceneTest
{
    static AudioClip Clip(string name) => Resources.Load<AudioClip>("Sounds/" + name);

    static PlayerScript Level()
    {
        LevelBuilder.MakeManagers();
        return LevelBuilder.MakePlayer(Vector2.zero, null);
    }

    [Fact]
    public void ScreenFXFollowsKillsTeleportsSlowmoSwapsAndDeaths()
    {
        // Set before any manager exists; the next test shows that a NewMusicManager made while
        // simpleMusic is 1 ends up disabled with no AudioSource.
        PlayerPrefs.SetInt("slowmo", 1);
        PlayerPrefs.SetInt("simpleMusic", 1);
        PlayerScript p = Level();
        AIScript enemy = LevelBuilder.MakeEnemy(new Vector2(-3, 0), null);
        new GameObject("Music", typeof(NewMusicManager));
        // Parented to the player's body; the asserts below expect its AudioSource volume and
        // Volume weight to follow the body's health, and the object to be gone once the player
        // dies.
        GameObject tut = LevelBuilder.Make("Distortion", Vector2.zero, p.bodyScript.transform, typeof(AudioSource), typeof(Volume), typeof(TutorialDistortion));
        GameManager.main.fogIntensity = 1;
        Run(5.5f);
        ScreenFXManager fx = ScreenFXManager.main;
        ColorAdjustments ca = fx.colorAdjustments;
        Assert.True(ca.contrast.value < -44.5f && fx.dof.active);
        p.bodyScript.health = 50;
        Engine.Frame(0.02f);
        Assert.Equal(0.5f, tut.GetComponent<AudioSource>().volume, 2);
        Assert.Equal(0.36f, tut.GetComponent<Volume>().weight, 2);
        // An enemy kill flashes contrast above 10; with the slowmo pref on, timeScale then falls
        // into 0.33–0.8 within 0.4 s and is back above 0.95 two seconds later.
        enemy.body.Death();
        Engine.Frame(0.02f);
        Assert.True(ca.contrast.value > 10);
        Run(0.4f);
        Assert.InRange(Time.timeScale, 0.33f, 0.8f);
        Run(2);
        Assert.True(Time.timeScale > 0.95f);
        // hueShift is clamped to −180..180 by its parameter, so a value above 175 means the
        // teleport pushes it almost to the top.
        fx.Teleported();
        Engine.Frame(0.02f);
        Assert.True(ca.hueShift.value > 175 && ca.postExposure.value > 8.5f);
        fx.PreSwap();
        Run(0.9f);
        Assert.True(Time.timeScale < 0.05f);
        fx.Swap();
        Engine.Frame(0.02f);
        Assert.True(ca.contrast.value > 95);
        Run(2);
        Assert.True(Time.timeScale > 0.95f);
        GameManager.main.paused = true;
        Run(1);
        Assert.True(Time.timeScale < 0.05f);
        GameManager.main.paused = false;
        // !tut holds once the distortion object is destroyed; the death must also set music
        // intensity to exactly 1 and bonus saturation above 0.9.
        p.bodyScript.Death();
        Engine.Frame(0.02f);
        Assert.True(!tut && NewMusicManager.main.intensity == 1 && fx.bonusSat > 0.9f);
        Run(1);
        Assert.True(Time.timeScale < 0.05f);
    }

    [Fact]
    public void MusicLayersOpenWithThreatDecayReshuffleSkipAndTurnScary()
    {
        PlayerPrefs.SetFloat("musicVol", 1);
        PlayerScript p = Level();
        AIScript ai = LevelBuilder.MakeEnemy(new Vector2(5, 0), null);
        ai.startUnarmed = true;
        NewMusicManager music = new GameObject("Music").AddComponent<NewMusicManager>();
        GameObject go = music.gameObject;
        AudioClip[] clips = { Clip("a"), Clip("b"), Clip("c") };
        music.combatTracks = new[] { new ProcTrack { progressions = new[] { new Progression { Clips = clips }, new Progression { Clips = clips.Reverse().ToArray() } } } };
        music.scaryTrack = new ProcTrack { progressions = new[] { new Progression { Clips = new[] { Clip("scary") } } } };
        int shuffles = 0;
        // The handler's first argument is the log message, so this counts only logs equal to
        // "Shuffling layers".
        Application.logMessageReceived += (c, s, t) => shuffles += c == "Shuffling layers" ? 1 : 0;
        Run(0.1f);
        AudioSource[] layers = go.GetComponents<AudioSource>();
        Assert.All(layers, l => Assert.True(l.isPlaying && l.volume == 0));
        Run(3);
        // Rounded to tenths, the layers read 1, 0.2 and 0 after three seconds, and a single
        // distinct timeSamples value shows all of them kept in step.
        Assert.Equal(new[] { 1f, 0.2f, 0f }, layers.Select(l => Mathf.Round(l.volume * 10) / 10));
        Assert.Single(layers.Select(l => l.timeSamples).Distinct());
        float before = music.intensity;
        ai.body.Death();
        Run(2);
        Assert.Equal(before - 0.1f, music.intensity, 2);
        // The reshuffle's progression drops the third layer.
        music.combatTracks[0].progressions = new[] { new Progression { Clips = clips.Take(2).ToArray() } };
        Run(8);
        Assert.Equal(1, shuffles);
        AudioSource[] kept = go.GetComponents<AudioSource>();
        Assert.Equal(clips.Take(2), kept.Select(l => l.clip));
        p.observed = true;
        Engine.SetKey(KeyCode.N, true);
        Run(0.1f);
        Assert.Equal(kept, go.GetComponents<AudioSource>());
        p.observed = false;
        // N is released for a frame and pressed again, so the skip comes from a fresh press; it
        // must add two sources not among the first layers, none of which remains.
        Engine.SetKey(KeyCode.N, false);
        Engine.Frame(0.02f);
        Engine.SetKey(KeyCode.N, true);
        Engine.Frame(0.02f);
        Assert.Equal(2, go.GetComponents<AudioSource>().Except(layers).Count());
        Assert.All(layers, l => Assert.False(l));
        music.Observify();
        Engine.Frame(0.02f);
        Assert.Equal(Clip("scary"), go.GetComponent<AudioSource>().clip);
        PlayerPrefs.SetInt("simpleMusic", 1);
        NewMusicManager simple = new GameObject("Simple").AddComponent<NewMusicManager>();
        Engine.Frame(0.02f);
        Assert.True(!simple.enabled && !simple.GetComponent<AudioSource>());
    }

    [Fact]
    public void SoundPlaysOneShotsAndCrossfadesLevelMusicByHealth()
    {
        PlayerScript p = Level();
        Engine.Frame(0.02f);
        // The returned length lies within 0.8–1.34 s; the "Quick Audio" object sits at the given
        // point with z −10, still plays just before that length and is gone 0.05 s after it.
        float length = Sound.Play(Clip("hit"), new Vector2(2, 1));
        AudioSource shot = Object.FindObjectsOfType<AudioSource>().Single(s => s.name == "Quick Audio");
        Assert.InRange(length, 0.8f, 1.34f);
        Run(length - 0.05f);
        Assert.True(shot.isPlaying && shot.transform.position == new Vector3(2, 1, -10));
        Run(0.1f);
        Assert.False(shot);
        GameObject go = new GameObject("Music");
        // Kept inactive while sources and clip arrays are assigned, since Unity runs Awake and
        // OnEnable only when the object becomes active; activation then starts Source2 on the
        // ambience clip.
        go.SetActive(false);
        Sound s = go.AddComponent<Sound>();
        (s.Source1, s.Source2) = (go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>());
        s.Source1.loop = s.Source2.loop = true;
        (s.Ambience, s.Fight, s.FightLow, s.AmbienceLow) = (new[] { Clip("amb") }, new[] { Clip("fight") }, new[] { Clip("fightLow") }, new[] { Clip("ambLow") });
        go.SetActive(true);
        Assert.True(s.Source2.isPlaying && s.Source2.clip == Clip("amb"));
        AIScript enemy = LevelBuilder.MakeEnemy(new Vector2(5, 0), null);
        enemy.startUnarmed = true;
        Run(2.2f);
        Assert.True(enemy.isFighting && s.Source1.isPlaying && s.Source1.clip == Clip("fight") && !s.Source2.isPlaying);
        p.bodyScript.health = 30;
        Run(1.1f);
        Assert.True(s.Source2.isPlaying && s.Source2.clip == Clip("fightLow") && !s.Source1.isPlaying && s.Source2.volume > 0.29f);
        enemy.body.Death();
        Run(10);
        Assert.Equal(Clip("ambLow"), s.Source1.clip);
        p.bodyScript.health = 100;
        s.ChangeSongByType(Sound.SongType.Fight);
        Run(10.1f);
        Assert.Equal(Clip("amb"), s.Source1.clip);
    }
}
