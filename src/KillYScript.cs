/*
 * Destroys its object once it falls below y = -70, checking every half second after a two-second
 * delay.
 */
using UnityEngine;

public class KillYScript : MonoBehaviour {

	// Use this for initialization
	void Start () {

        InvokeRepeating("TestYPos", 2.0f, 0.5f);
	
	}
	
    void TestYPos()
    {
        if (transform.position.y < -70)
        {
            // Stops the repeating check before the object is destroyed.
            CancelInvoke("TestYPos");
            Destroy(gameObject);
        }

    }


}
