using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using TMPro;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Collider2D = UnityEngine.Collider2D;

/// <summary>
/// Points a collider at the DismemberManager that should receive its damage.
/// </summary>
public class DismemberPasser : MonoBehaviour {
	public DismemberManager relevantDismember;
}
