/*
 * Links this object to the DismemberManager it belongs to.
 */
using UnityEngine;

public class DismemberPasser : MonoBehaviour {
	public DismemberManager relevantDismember;
}
