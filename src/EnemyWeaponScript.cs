/*
 * Every m_FireRate seconds, spawns each prefab in m_FireSpawnList at m_FireFrom's pose, or at this
 * object's pose if m_FireFrom is unset, and fires it at the BabyZilla-tagged object.
 */
using UnityEngine;

public class EnemyWeaponScript : MonoBehaviour {

	public float m_FireRate = 2f;
	public Transform[] m_FireSpawnList;
	public GameObject m_FireFrom;
	GameObject m_CurrentTarget;

	// Use this for initialization
	void Start () {
		// The target is looked up once here and is never refreshed afterwards.
		m_CurrentTarget = GameObject.FindWithTag("BabyZilla");
		InvokeRepeating("FireWeapon", m_FireRate, m_FireRate);
	}

	void FireWeapon(){
		Vector3 fireFrom = this.transform.position;
		Quaternion rotation = this.transform.rotation;

		if( m_FireFrom ) {
			fireFrom = m_FireFrom.transform.position;
			rotation = m_FireFrom.transform.rotation;
		}


		foreach( Transform fireItem in m_FireSpawnList ) {
			Transform go = Instantiate( fireItem, fireFrom, rotation ) as Transform;
			if( go ) {
				// A spawned item may carry a Projectile, an InstantScan, both or neither, and each
				// one present is fired.
				Projectile prj = go.GetComponent<Projectile>();
				if( prj ) {
					prj.Fire(m_CurrentTarget);
				}

				InstantScan scan = go.GetComponent<InstantScan>();
				if( scan ) {
					scan.Fire(m_CurrentTarget);
				}

			}
		}
	}
}
