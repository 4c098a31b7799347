/*
 * Sends m_BurnDamage upward to this object and its parents as "OnTakeDamageOverTime" every
 * m_BurnTime seconds, starting on the first frame because the timer begins at 0.
 */
using UnityEngine;

public class BurnDamageScript : MonoBehaviour {

	float m_BurnTimer = 0.0f;
	public float m_BurnTime = 5.0f;
	public float m_BurnDamage = 1.0f;

	void Start () {
	
	}
	
	void Update () {
		m_BurnTimer -= Time.deltaTime;

		if( m_BurnTimer < 0.001f ) {
			SendMessageUpwards("OnTakeDamageOverTime", m_BurnDamage, SendMessageOptions.DontRequireReceiver );
			m_BurnTimer = m_BurnTime;
		}
	}
}
