/*
 * Drives post-processing and time scale from one per-frame loop. Gameplay events such as kills,
 * teleports, swaps and deaths bump fields like contrastAmount, hueShift, intensityShift and
 * slowmoTime, and Update eases them back toward rest values while writing them into the Volume's
 * color adjustments, depth of field and vignette. Update also lerps Time.timeScale toward 0, 0.33
 * or 1, depending on pause, the slowmo timers and the player's own slowmo state, and feeds the
 * result into the audio mixer's "Pitch" parameter. Start caches the profile overrides and sets the
 * static main, which Update and the event methods rely on.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Audio;

[RequireComponent(typeof(Volume))]
public class ScreenFXManager : MonoBehaviour
{
	[HideInInspector]
	public static ScreenFXManager main;

	[HideInInspector]
	public float contrastAmount;
	[HideInInspector]
	public Volume volume;
	[HideInInspector]
	public ColorAdjustments colorAdjustments;
    [HideInInspector]
	public DepthOfField dof;
	[HideInInspector]
	public Vignette vign;
	[HideInInspector]
	public float targetVign = 0.45f;
	[HideInInspector]
    public float slowmoTime;
	[HideInInspector]
	public float fullStopTime;
	[HideInInspector]
	public float saturation;
	[HideInInspector]
	public float bonusSat;
	[HideInInspector]
	public float targetBlur;
	public float hueShift;

	public float intensityShift;
	public AudioMixerGroup mixer;
	private bool slowmo;

	public bool doFogBlur = true;


	void Start()
	{
		main = this;
		volume = GetComponent<Volume>();
		volume.profile.TryGet(out colorAdjustments);
		volume.profile.TryGet(out vign);
		volume.profile.TryGet(out dof);
		targetBlur = 4;
        // Read only once per level, so kill-triggered slowmo happens only when the stored "slowmo"
        // preference is above 0. A missing key reads as 0, which leaves it off.
        slowmo = PlayerPrefs.GetInt("slowmo") > 0;
    }

	public void OnKill(bool onScreen)
    {
		// Kills in the first 5 seconds after the level loads leave the screen unchanged.
		if (Time.timeSinceLevelLoad > 5)
		{
            if (!PlayerScript.player.plazmaBurstActivated)
            {
                contrastAmount += 60;
                if (onScreen && slowmo)
                {
                    slowmoTime += 0.5f;
                }
            }
            else
            {
                contrastAmount -= 50;
            }
        }
    }

	public void Teleported()
    {
		intensityShift = 8;
		hueShift = 180;
    }

	public void StartSlowmo()
	{
		contrastAmount -= 30;
	}

	public void PreSwap()
    {
		// The huge slowmoTime keeps slowmo running until Swap clears it. For about one unscaled
		// second, fullStopTime eases time toward a halt, and after that toward 0.33.
		slowmoTime = 99999;
		fullStopTime = 1;
		contrastAmount += 40;
    }

	public void Swap()
    {
		contrastAmount = 100;
        slowmoTime = 0;
    }

	public void PlayerDeath()
	{
		contrastAmount += 80;
        slowmoTime += 2.3f;
        fullStopTime = 2.3f;
    }

	public void DeathMatchDeath()
	{
		contrastAmount += 50;
		slowmoTime += 1;
	}

	void Update()
	{
        // Contrast settles at -45 times the fog intensity at a rate of 2 per second, so a fog
        // intensity of 1 gives a rest value of -45. Every event bump fades back to that value.
        contrastAmount = Mathf.Lerp(contrastAmount, -GameManager.main.fogIntensity*45, 2*Time.deltaTime);
        hueShift = Mathf.Lerp(hueShift, 0, Time.deltaTime*0.2f);
        intensityShift = Mathf.Lerp(intensityShift, 0, Time.deltaTime*1);
        colorAdjustments.hueShift.value = hueShift;
        colorAdjustments.postExposure.value = intensityShift+1.2f;
        colorAdjustments.contrast.value = contrastAmount;
		// Both timers count down in unscaled time, so they still expire while timeScale is near
		// zero.
		slowmoTime -= Time.unscaledDeltaTime;
        fullStopTime -= Time.unscaledDeltaTime;
        // A bonusSat of 1 adds 100 saturation and drops by 0.2 per scaled second, so it is gone
        // after about 5 seconds.
        colorAdjustments.saturation.value = saturation + bonusSat * 100;
		bonusSat = Mathf.MoveTowards(bonusSat, 0, Time.deltaTime * 0.2f);

        if (doFogBlur)
        {
            // Fog pulls the focus distance in. With targetBlur 4 and fog 1, the distance is 4 -
            // 1.7 = 2.3, which is below 3, so depth of field turns on. With fog 0 it stays at 4
            // and is off.
            dof.active = ((targetBlur - (GameManager.main.fogIntensity * 1.7f)) < 3);
            dof.focusDistance.value = (targetBlur - (GameManager.main.fogIntensity * 1.7f));
        } else
        {
            dof.active = (targetBlur < 3);
            dof.focusDistance.value = targetBlur;
        }
        

		if (!GameManager.main.paused)
		{
			if (slowmoTime > 0 || PlayerScript.player.inSlowmo)
			{
				if (fullStopTime > 0)
				{
                    // The lerp uses unscaled delta time, so the ease keeps moving even as
                    // timeScale approaches 0.
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0, Time.unscaledDeltaTime * 4);
				} else
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.33f, Time.unscaledDeltaTime * 4);
                }
            }
			else
			{
				Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, Time.unscaledDeltaTime * 4);
				// slowmoTime keeps going negative each frame while idle. Clamping it to 0 here
				// lets a later += 0.5 from a kill actually make it positive.
				slowmoTime = 0;
			}
		} else
        {
            Time.timeScale = Mathf.Lerp(Time.timeScale, 0, Time.unscaledDeltaTime * 4);
        }

        // Mixer pitch tracks the time scale, so audio slows and stops along with the game.
        mixer.audioMixer.SetFloat("Pitch", Time.timeScale);
        // Uses scaled delta time, so the vignette stops easing while time is frozen.
        vign.intensity.value = Mathf.Lerp(vign.intensity.value, targetVign, 4 * Time.deltaTime);
    }
}
