using UnityEngine;
using System;

// Simple entity class that spawns all of its members then gets rid of itself
public class InstantScan : MonoBehaviour
{

    public Transform[] 	m_ImpactSpawnList;           // Things to do when the thing dies (explosin, etc) (SINGLE-RESOURCE VERSION
    public float m_Damage						= 5.0f;	   // How much damage should we be doing?

    // Use this for initialization
    void Start () 
	{

	}

    // Fire needs to know who to DESTROY.
    public void Fire(GameObject target)
    {

        // Target is assumed non-null; a missing target throws before anything spawns or the object
        // is destroyed.
        Vector3 displacement = target.transform.position - transform.position;  // Shortest path to target
        // Ray length is twice the distance, so a surface just behind the target still counts as a
        // hit.
        float distanceToTarget = displacement.magnitude * 2; // Twice as long
        displacement.Normalize(); // Then normalize. Point? Doesn't matter, only direction does

        RaycastHit hit;
        if (Physics.Raycast(transform.position, displacement, out hit, distanceToTarget))
        {

            // Every listed effect spawns at the hit point facing along the surface normal; with no
            // hit, nothing spawns.
            foreach (Transform HitEffect in m_ImpactSpawnList)
            {
                Quaternion normalRotation = Quaternion.LookRotation(hit.normal);
                Instantiate(HitEffect, hit.point, normalRotation);
            }



        }

        // Destroyed whether or not the ray hit anything, so the scan lives for a single call.
        Destroy(gameObject);

    }



}
