/*
 * Moves the object at a constant velocity every frame and snaps it back to m_ResetXPosition once x
 * passes m_MaxXMove.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour {

	public Vector3 m_MoveRate;
	public float m_ResetXPosition = -600f;
	public float m_MaxXMove = 600f;
	private Vector3 m_ResetPosition;

	// Use this for initialization
	void Start () {
		m_ResetPosition = this.transform.position;
		// Keeps the starting y and z, so a reset only rewinds x.
		m_ResetPosition.x = m_ResetXPosition;
	}
	
	// Update is called once per frame
	void Update () {
		if( this.transform.position.x > m_MaxXMove  ) {
			this.transform.position = m_ResetPosition;
		}

		this.transform.position += m_MoveRate * Time.deltaTime;
	}
}
