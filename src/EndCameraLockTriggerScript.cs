/*
 * Hides its own renderer and broadcasts camtracklock with a null object whenever a collider enters
 * the trigger.
 */
using UnityEngine;


public class EndCameraLockTriggerScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.renderer.enabled = false;
	}

	void OnTriggerEnter (  Collider coll) {
		Debug.Log("BOOM!");
		Messenger<GameObject>.Broadcast("camtracklock", null);
	}
}
