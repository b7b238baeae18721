/*
 * Opens a fixed invite address in the browser when ButtonPressed is called.
 */
using UnityEngine;

public class DiscordButton : MonoBehaviour {
	public void ButtonPressed() {
		Application.OpenURL("https://discord.gg/exampleinvite");
	}
}
