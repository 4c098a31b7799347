using UnityEngine;

public class KeepUprightScript : MonoBehaviour {

    public float m_UprightForce;
	// Use this for initialization
	void Start () {
	
	}

    void FixedUpdate()
    {
        // Equal and opposite forces cancel out as linear push and act only as torque.
        Vector3 UpForce = Vector3.up*m_UprightForce;
        // Apply opposing forces at top and bottom to stay upright
        rigidbody.AddForceAtPosition(UpForce, transform.TransformPoint(Vector3.up));
        // Points are one local unit above and below the pivot, so the torque grows with the
        // object's scale.
        rigidbody.AddForceAtPosition(-UpForce, transform.TransformPoint(-Vector3.up));
    }


}
