/*
 * Announces this object to camera tracking once, the first time its rigidbody speed exceeds
 * m_SpeedToTrack. It sends "camtracklock" or "camtrack" depending on m_LockMovement and never
 * announces again.
 */
using UnityEngine;

public class CamTrackScript : MonoBehaviour {

	bool m_Tracking = false;
	public bool m_LockMovement = false;
	public float m_SpeedToTrack = 2.0f;

	void Start () {
	
	}
	
	void Update () {
		if( m_Tracking == false && rigidbody ) {
			if( rigidbody.velocity.magnitude > m_SpeedToTrack ) {
				if( m_LockMovement ) {
					Messenger<GameObject>.Broadcast( "camtracklock", gameObject );
				}
				else {
					Messenger<GameObject>.Broadcast( "camtrack", gameObject );
				}
				m_Tracking = true;
			}
		}
	}
}
