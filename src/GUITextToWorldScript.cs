using UnityEngine;

/// <summary>
/// Keeps a popup over a point of an object: each frame its x and y are the viewport point of that
/// local point through the main camera, and its z is kept.
/// </summary>
public class GUITextToWorldScript : MonoBehaviour {

	GameObject m_Reference = null;
	Vector3 m_LocalPoint = Vector3.zero;

	public void SetReference( GameObject reference, Vector3 localPoint ) {
		m_Reference = reference;
		m_LocalPoint = localPoint;
	}

	void Update () {
		if( m_Reference ) {
			Vector3 viewPoint = Camera.main.WorldToViewportPoint( m_Reference.transform.TransformPoint( m_LocalPoint ) );
			transform.position = new Vector3( viewPoint.x, viewPoint.y, transform.position.z );
		}
	}
}
