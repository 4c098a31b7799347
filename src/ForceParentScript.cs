using UnityEngine;

/// <summary>
/// Holds no behaviour; only its presence on an object can matter.
/// </summary>
public class ForceParentScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

}
