/*
 * Bobs a kinematic rigidbody up and down on a sine wave.
 */
using UnityEngine;

public class HeliBobScript : MonoBehaviour {

	public float m_BobY;
	public float m_Rate = 1f;
	// Use this for initialization
	void Start () {
	}
	
	void FixedUpdate () {
		if( this.rigidbody.isKinematic ) {
			Vector3 pos = this.transform.position;
			float rate = Mathf.Sin(Time.time*m_Rate);
			// The offset is added to the current y each step, so offsets accumulate.
			pos.y += rate * m_BobY;
			rigidbody.MovePosition(pos);
		}
	}
}
