using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using TMPro;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Collider2D = UnityEngine.Collider2D;
using UnityEngine.UI;

public class DiscordButton : MonoBehaviour {
	/// <summary>
	/// Opens the community invite in the system browser.
	/// </summary>
	public void ButtonPressed() {
		Application.OpenURL("https://discord.gg/exampleinvite");
	}
}
