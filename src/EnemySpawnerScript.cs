/*
 * Spawns prefabs from m_SpawnList on per-entry timers at this object's position plus an offset,
 * and can shorten loop timers by m_DifficultyStep. Once no entry is enabled and m_TriggerFail is
 * set, it checks repeatedly; when the last spawn is gone while a Building still exists, it
 * broadcasts "zilla killed". A successful "roundend" cancels that pending failure.
 */
using UnityEngine;

public class EnemySpawnerScript : MonoBehaviour {

	[System.Serializable]
	public class SpawnInfo {
		public bool m_Enabled = false;
		public Transform m_SpawnPrefab;
		public Vector3 m_SpawnOffset;
		public float m_SpawnTime = 0.0f;
		public bool m_LoopSpawn = false;

		public float m_EnemySpeed = 0.0f;	// only used for enemy

		/// <summary>
		/// Accumulates deltaTime; reset to 0 only for looping entries.
		/// </summary>
		public float m_SpawnTimer = 0.0f;
	}

	public SpawnInfo[] m_SpawnList;

	public float m_DifficultyStep = 0.0f;

	public float m_FailCheckTimer = 3.0f;
	public bool m_TriggerFail = false;
	
	bool m_SpawningFinished = false;
	
	
	Transform m_LastSpawn = null;

	void Start () {
		renderer.enabled = false;

		Messenger<bool>.AddListener( "roundend", OnRoundEnd );
	}

	void OnDisable() {
		Messenger<bool>.RemoveListener( "roundend", OnRoundEnd );
	}

	void OnRoundEnd( bool success ) {
		if( success ) {
			CancelInvoke("CheckForFail");
			CancelInvoke("Fail");
		}
	}
	
	void Fail() {
		Messenger.Broadcast( "zilla killed" );
	}
	
	void CheckForFail() {
		// Waits while the most recent spawn still exists, and also when no Building is left.
		if( m_LastSpawn ) return;
		
		GameObject buildingObject = GameObject.FindGameObjectWithTag("Building");
		if( !buildingObject ) return;
		
		CancelInvoke("CheckForFail");
		// Stops polling and fails after one more m_FailCheckTimer unless a successful round end
		// cancels it.
		Invoke("Fail", m_FailCheckTimer );
	}

	void UpdateSpawning() {
		// With an empty list this returns early, so the fail check is never started.
		if( m_SpawnList.Length <= 0 ) return;

		// Stays true only when every entry is disabled, meaning all one-time spawns have finished.
		bool hasLoopSpawn = true;
		foreach( SpawnInfo info in m_SpawnList ) {
			if( !info.m_Enabled ) {
				continue;
			}
			hasLoopSpawn = false;
			info.m_SpawnTimer += Time.deltaTime;
			if( info.m_SpawnTimer >= info.m_SpawnTime ) {
				Transform spawnRef = (Transform)Instantiate( info.m_SpawnPrefab, transform.position + info.m_SpawnOffset, transform.rotation );
				if( !info.m_LoopSpawn ) {
					info.m_Enabled = false;
				}
				else {
					info.m_SpawnTimer = 0.0f;
				}

				EnemyScript es = (EnemyScript)spawnRef.GetComponent( typeof(EnemyScript) );
				if( es && info.m_EnemySpeed > 0.0f ) {
					es.m_Speed = info.m_EnemySpeed;
				}

				m_LastSpawn = spawnRef;

				if( m_DifficultyStep > 0.0f ) {
					// Example: time 6 with step 0.8 gives 4.8. The floor is 2.5 plus a random 0 to
					// 1.
					info.m_SpawnTime = Mathf.Max( 2.5f + Random.value, info.m_SpawnTime * m_DifficultyStep );
				}
			}
		}

		if( m_TriggerFail && hasLoopSpawn && !m_SpawningFinished ) {
			m_SpawningFinished = true;
			InvokeRepeating( "CheckForFail", m_FailCheckTimer, m_FailCheckTimer );
		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdateSpawning();
	}
}
