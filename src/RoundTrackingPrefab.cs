/*
 * Runs one round: broadcasts "roundstart" on the first Update, ends the round as a success when no
 * "Building"-tagged object remains or as a failure on "zilla killed", then broadcasts "roundend"
 * with the result once m_RoundOverTime seconds have run down.
 */
using UnityEngine;

public class RoundTrackingPrefab : MonoBehaviour {
	private bool m_RoundStarted = false;
	private bool m_RoundOver = false;
	private bool m_RoundSuccess = false;
	private bool m_RoundActive = true;
	public float m_RoundOverTime = 2.5f;


    // Use this for initialization
    void Start () {
	    Messenger.AddListener("zilla killed", this.OnRoundEndEvent);	
	}

	private bool CheckForSuccess(){
		if (GameObject.FindWithTag ("Building")) {
	    	return false;
	    }

		return true;
	}

	private void OnRoundEndEvent(){
		// Whichever ending comes first is kept; later events and checks are ignored.
		if (!this.m_RoundOver) {
			this.m_RoundOver = true;
			this.m_RoundSuccess = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!this.m_RoundActive)
			return;

		if (!this.m_RoundStarted) {
			Messenger.Broadcast("roundstart");
			this.m_RoundStarted = true;
		}

	    if (!this.m_RoundOver && this.CheckForSuccess()) {
			this.m_RoundOver = true;
			this.m_RoundSuccess = true;
		}

		if (this.m_RoundOver && this.m_RoundOverTime > 0) {
			this.m_RoundOverTime -= Time.deltaTime;

			if (this.m_RoundOverTime <= 0f) {
				Messenger<bool>.Broadcast ("roundend", this.m_RoundSuccess);
				// This stops every later Update, so "roundend" is sent only once.
				this.m_RoundActive = false;
			}
		}
	}
}
