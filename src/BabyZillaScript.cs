using UnityEngine;

/// <summary>
/// Marks the monster. Enemies and their weapons find it by its tag and use only its transform.
/// </summary>
public class BabyZillaScript : MonoBehaviour {

	void Start () {
	}

}
