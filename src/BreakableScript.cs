/*
 * Turns one breakable object's health into visible damage stages, score popups, saved counters and
 * a death state. Update polls the HealthScript every frame and applies each StaticDamageInfo stage
 * once its health threshold is reached: material or mesh swaps, spawned effects, and whether the
 * weak zone is live. Damage and death messages arrive by name through the handler methods, and
 * each one turns its amount into a score that ScorePoints shows and broadcasts. InWeakZone depends
 * on the flag a stage sets, and Died hides the object and freezes its physics. m_PointOffset is
 * static, so every instance shares it.
 */
using UnityEngine;
using System.Linq;

public class BreakableScript : MonoBehaviour {
	[System.Serializable]
    public class StaticDamageInfo {
		public bool m_Enabled = false;
		public bool m_OneShot = false;

		public Transform m_SpawnPrefab;
		public GameObject m_SwapMesh;
		public Material m_SwapMaterial;
		public bool m_WeakPointMaterial = false;

		public Vector3 m_SpawnOffset = Vector3.zero;

		public float m_LifeSpan = 0.0f;
		public float m_HealthStart;
		public float m_HealthEnd = 0.0f;
		public bool m_Parent = false;

		public bool m_Active = false;

		public Transform m_SpawnRef = null;
	}

	/// <summary>
	/// Shared by all instances, so popups that appear together get different depths.
	/// </summary>
	static float m_PointOffset = 0.0f;

	public StaticDamageInfo[] m_StaticDamageList;
	/// <summary>
	/// Set only by Update from a triggered stage's m_WeakPointMaterial; the last stage to trigger
	/// wins.
	/// </summary>
	bool m_UseWeakPoint = false;
	/// <summary>
	/// Bounds of a rectangle in local space: TopLeft holds the minimum x and maximum y, and
	/// BottomRight holds the maximum x and minimum y.
	/// </summary>
	public Vector2 m_WeakZoneTopLeft;
	public Vector2 m_WeakZoneBottomRight;

	public Transform m_PointsPrefab;
	public bool m_DeathPoints = false;
	/// <summary>
	/// Only OnDamageOverTimeCaused adds to this, at damage times 10.
	/// </summary>
	float m_BurnDamageBonus = 0.0f;

	public Transform m_BurnDamagePrefab;
	public Transform m_BurnBonusPrefab;

	/// <summary>
	/// Starts at 0, so the first settled, tilted contact frame already drives it below zero and
	/// deals topple damage at once.
	/// </summary>
	float m_ToppleDamageTimer = 0.0f;
	public float m_ToppleDamageTime = 1.0f;
	public float m_ToppleDamage = 25.0f;
	public bool m_DisableRigidBodyOnDied = true;
	public bool m_HideOnDied = true;

	HealthScript m_Health = null;
	
	/// <summary>
	/// Creates a throwaway copy of each prefab that is used later, 1000 units below the origin, and
	/// destroys it 0.1 s later, before any real spawn of that prefab.
	/// </summary>
	void  Start (){
		if( m_PointsPrefab ) {
			Transform pointRef = (Transform)Instantiate( m_PointsPrefab, Vector3.zero - (Vector3.up * 1000.0f), Quaternion.identity );
			Destroy( pointRef.gameObject, 0.1f );
		}

		for( int i = 0; i < m_StaticDamageList.Length; ++i ) {
			if( m_StaticDamageList[i].m_SpawnPrefab ) {
				Transform effectRef = (Transform)Instantiate( m_StaticDamageList[i].m_SpawnPrefab, Vector3.zero - (Vector3.up * 1000.0f), Quaternion.identity );
				Destroy( effectRef.gameObject, 0.1f );
			}

		}
		// Can be null; Update then assumes 100 health, but the scoring handlers read m_Health
		// directly.
		m_Health = (HealthScript)GetComponent(typeof(HealthScript));

	}

	/// <summary>
	/// Detaches every child first, since the array copy allows changing parents while looping, so
	/// they outlive this object. Their particle emission, and that of direct grandchildren, is set
	/// to zero, and each child is destroyed 2 s later.
	/// </summary>
	void OnDisable() {
		foreach( Transform child in transform.Cast<Transform>().ToArray() ) {
			child.parent = null;
			
			if( child.particleEmitter ) {
				child.particleEmitter.minEmission = 0.0f;
				child.particleEmitter.maxEmission = 0.0f;
				foreach( Transform grandChild in child ) {
					if( grandChild.particleEmitter ) {
						grandChild.particleEmitter.minEmission = 0.0f;
						grandChild.particleEmitter.maxEmission = 0.0f;
					}
				}
			}
			
			Destroy( child.gameObject, 2.0f );
		}
	}

	/// <summary>
	/// Example: with TopLeft (-1, 2) and BottomRight (1, 0), a hit at local (0.5, 1) is inside. It
	/// is always false until a stage with m_WeakPointMaterial has triggered.
	/// </summary>
	public bool InWeakZone( Vector3 collisionPoint ) {
		if( !m_UseWeakPoint ) {
			return false;
		}
		Vector3 localCollPoint = transform.InverseTransformPoint( collisionPoint );
		if( localCollPoint.x >= m_WeakZoneTopLeft.x && localCollPoint.y <= m_WeakZoneTopLeft.y && 
			localCollPoint.x <= m_WeakZoneBottomRight.x && localCollPoint.y >= m_WeakZoneBottomRight.y ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks for a popup that already belongs to this same pair of colliding objects. If one is
	/// found, the score is added to it and its label is rewritten, and true tells the caller not to
	/// spawn a new popup. This pairs with the SetCollisionVictims call in OnCollisionDamageCaused.
	/// </summary>
	bool FindCollisionScorePoints( Transform self, Transform other, int score ) {
		GameObject[] pointsObjs = GameObject.FindGameObjectsWithTag("Points");
		foreach( GameObject pointObj in pointsObjs ) {
			PointsScript points = pointObj.GetComponent<PointsScript>();
			if( points && points.IsVictim( self, other ) ) {

				points.m_Value += score;
				if( pointObj.guiText ) {
					pointObj.guiText.text = "+" + points.m_Value;
				}
				else {
					pointObj.GetComponent<TextMesh>().text = "+" + points.m_Value;
				}

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null, and broadcasts nothing, when there is no points prefab. The text shows integer
	/// score/multiplier: score 100 with multiplier 3 reads "+33 x 3". The "score" broadcast and
	/// PointsScript value both get the full score.
	/// </summary>
	Transform ScorePoints( int score, int multiplier, Vector3 scorePos, Color scoreTextColor, bool altFont = false ) {

		Transform spawnedPointRef = null;
		if( m_PointsPrefab ) {
			spawnedPointRef = (Transform)Instantiate( m_PointsPrefab );
			Destroy( spawnedPointRef.gameObject, 3.5f );

			// GUIText path: screen-space text kept over scorePos (local to this object) by
			// GUITextToWorldScript.
			if( spawnedPointRef.guiText ) {
				if( altFont ) {
					spawnedPointRef.GetComponent<GUITextAltFontScript>().SetAltFont();
				}
				spawnedPointRef.GetComponent<GUITextToWorldScript>().SetReference( this.gameObject, scorePos );

				// z is 10 plus the shared offset, which is then incremented. When it passes 50 it
				// wraps, so z runs from 10 to 60 and then back to 10.
				spawnedPointRef.position = new Vector3( spawnedPointRef.position.x, spawnedPointRef.position.y, 10.0f + m_PointOffset++ );
				if( m_PointOffset > 50.0f ) {
					m_PointOffset = 0.0f;
				}
				if( multiplier > 1 ) {
					spawnedPointRef.guiText.text = "+"+(score/multiplier)+" x "+multiplier;
				}
				else {
					spawnedPointRef.guiText.text = "+"+score;
				}
				spawnedPointRef.guiText.material.color = scoreTextColor;
				spawnedPointRef.GetComponent<TextColorScript>().m_Color = scoreTextColor;
			}
			else if( spawnedPointRef.GetComponent<TextMesh>() ) {

				// TextMesh path: placed directly at the world point; queue 10000 draws it after
				// ordinary geometry.
				spawnedPointRef.position = transform.TransformPoint( scorePos );
				spawnedPointRef.renderer.material.renderQueue = 10000;
				TextMesh txtMesh = spawnedPointRef.GetComponent<TextMesh>();
				if( multiplier > 1 ) {
					txtMesh.text = "+"+(score/multiplier)+" x "+multiplier;
				}
				else {
					txtMesh.text = "+"+score;
				}
			}
			Messenger<int>.Broadcast( "score", score );
			spawnedPointRef.GetComponent<PointsScript>().m_Value = score;


			return spawnedPointRef;
		}
		return null;
	}

	void BurnBonus() {
	}

	/// <summary>
	/// Freezes and hides the object but does not destroy it. The object's own renderer is hidden
	/// only when m_HideOnDied is set, but renderers under direct children are always disabled.
	/// </summary>
	void Died() {

		if( transform.tag == "Enemy" ) {
			Messenger<GameObject>.Broadcast( "fireballimpactsound", gameObject );
		}
		else {
			Messenger<GameObject>.Broadcast( "breaksound", gameObject );
		}

		if( m_DisableRigidBodyOnDied ) {
			// Becoming a trigger stops solid collisions; velocity is cleared before switching to
			// kinematic.
			collider.isTrigger = true;
			if( rigidbody && !rigidbody.isKinematic ) {
				rigidbody.velocity = Vector3.zero;
				rigidbody.isKinematic = true;
			}
		}

		MeshRenderer mr = GetComponent<MeshRenderer>();
		if( m_HideOnDied && mr ) {
			mr.enabled = false;
		}
		foreach( Transform child in transform ) {
			MeshRenderer[] mrs = child.GetComponentsInChildren<MeshRenderer>();
			foreach( MeshRenderer amr in mrs ) {
				if( amr ) {
					amr.enabled = false;
				}
			}

			SkinnedMeshRenderer[] smrs = child.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach( SkinnedMeshRenderer smr in smrs ) {
				if( smr ) {
					smr.enabled = false;
				}
			}
		}

		// Per-round tallies in CachedPlayerPrefs, read back with 0 as the default when the key is
		// missing.
		if( transform.tag == "Building" ) {
			CachedPlayerPrefs.SetInt("BTC_Pref_RoundBuildingsDestroyed", CachedPlayerPrefs.GetInt("BTC_Pref_RoundBuildingsDestroyed", 0) + 1);
		}
		if( transform.tag == "Enemy" ) {
			CachedPlayerPrefs.SetInt("BTC_Pref_RoundEnemiesDestroyed", CachedPlayerPrefs.GetInt("BTC_Pref_RoundEnemiesDestroyed", 0) + 1);
		}
	}

	/// <summary>
	/// Landing on Ground, Breakable or Enemy always scores; other surfaces score only with
	/// m_DeathPoints. The int cast comes before the multiply: a max health of 12.7 gives 120
	/// points, and 12 is added to the saved tally.
	/// </summary>
	void OnDiedCollision( Collision collisionInfo ) {

		if( collisionInfo.transform.tag == "Ground" ||
			collisionInfo.transform.tag == "Breakable" ||
			collisionInfo.transform.tag == "Enemy" ) {
			int myScore = (int)m_Health.m_HealthMax * 10;

			if( m_PointsPrefab ) {
				CachedPlayerPrefs.SetInt("BTC_Pref_CollDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_CollDamageValue", 0) + (myScore/10) );
			}

			ScorePoints( myScore, 1, Vector3.zero, Color.white, true );
		}
		else if( m_DeathPoints ) {
			int myScore = (int)m_Health.m_HealthMax * 10;

			if( m_PointsPrefab ) {
				CachedPlayerPrefs.SetInt("BTC_Pref_FireBallDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_FireBallDamageValue", 0) + (myScore/10) );
			}
			
			ScorePoints( myScore, 1, Vector3.zero, Color.white, true );
		}

		Died();
	}
	/// <summary>
	/// Same death scoring as the non-ground branch of OnDiedCollision, gated only by m_DeathPoints.
	/// </summary>
	void OnDied( float damage ) {
		if( m_DeathPoints ) {
			int myScore = (int)m_Health.m_HealthMax * 10;

			if( m_PointsPrefab ) {
				CachedPlayerPrefs.SetInt("BTC_Pref_FireBallDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_FireBallDamageValue", 0) + (myScore/10) );
			}
			
			ScorePoints( myScore, 1, Vector3.zero, Color.white, true );
		}

		Died();
	}

	void OnDamageOverTimeCaused( float damage ) {
		float burnDamage = damage * 10.0f;
		m_BurnDamageBonus += burnDamage;
	}

	/// <summary>
	/// Damage 4.6 gives (int)4.6 * 10 = 40 points in red and adds 4 to the explosive tally.
	/// </summary>
	void OnExplosionDamageCaused( float damage ) {
		int myScore = (int)damage * 10;

		if( m_PointsPrefab ) {
			CachedPlayerPrefs.SetInt("BTC_Pref_ExplosiveDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_ExplosiveDamageValue", 0) + ((int)damage) );
		}
		ScorePoints( myScore, 1, Vector3.zero, Color.red, true );
	}

	/// <summary>
	/// Chooses one of three cases: the other object has a LaunchableScript; the other object is
	/// tagged Boulder; or this object is a Building struck by building-like or ground objects. Any
	/// other collision scores nothing.
	/// </summary>
	void OnCollisionDamageCaused( Collision collisionInfo ) {
		LaunchableScript lScript = (LaunchableScript)collisionInfo.transform.GetComponent(typeof(LaunchableScript));

		if( lScript ) {
			bool weakPointHit = false;
			Color scoreColor = Color.white;
			// Byte components over 255 give a pale yellow for launch hits.
			scoreColor.r = 0xFE / 255.0f;
			scoreColor.g = 0xFE / 255.0f;
			scoreColor.b = 0x80 / 255.0f;
			
			// Speed is truncated before scaling: 7.9 gives 70, and m_DamageMult 1.5 makes it 105.
			// A weak-zone hit replaces this with the full max-health score.
			int myScore = (int)collisionInfo.relativeVelocity.magnitude * 10;
			myScore = (int)(myScore * lScript.m_DamageMult);
			
			if( InWeakZone( collisionInfo.contacts[0].point ) && m_Health ) {
				myScore = (int)m_Health.m_HealthMax * 10;
				weakPointHit = true;
			}

			if( m_PointsPrefab ) {
				CachedPlayerPrefs.SetInt("BTC_Pref_FireBallDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_FireBallDamageValue", 0) + (myScore/10) );
			}

			int scoreCombo = lScript.GetScoreCombo();
			// myScore is not multiplied by the combo here; ScorePoints divides it for display.
			ScorePoints( myScore, scoreCombo, transform.InverseTransformPoint( collisionInfo.contacts[0].point ), scoreColor, weakPointHit );
		}
		else if( collisionInfo.transform.tag == "Boulder" ) {
			// Flat score; unlike the other branches, the tally gets the full 250, not score/10.
			int myScore = 250;
			if( m_PointsPrefab ) {
				CachedPlayerPrefs.SetInt("BTC_Pref_CollDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_CollDamageValue", 0) + myScore );
			}
			ScorePoints( myScore, 1, Vector3.zero, Color.white );
		}
		else if( transform.tag == "Building" ) {
			if( collisionInfo.transform.tag == "Building" ||
				collisionInfo.transform.tag == "BuildingExtra" ||
				collisionInfo.transform.tag == "Breakable" ||
				collisionInfo.transform.tag == "Ground" ) {
				int myScore = (int)collisionInfo.relativeVelocity.magnitude * 10;

				if( m_PointsPrefab ) {
					CachedPlayerPrefs.SetInt("BTC_Pref_CollDamageValue", CachedPlayerPrefs.GetInt("BTC_Pref_CollDamageValue", 0) + (myScore/10) );
				}

				// Repeated impacts between the same two objects add to one popup instead of
				// spawning many.
				if( !FindCollisionScorePoints( transform, collisionInfo.transform, myScore ) ) {
					Transform scoreRef = ScorePoints( myScore, 1, transform.InverseTransformPoint( collisionInfo.contacts[0].point ), Color.white );
					if( scoreRef ) {
						scoreRef.GetComponent<PointsScript>().SetCollisionVictims( transform, collisionInfo.transform );
					}
				}
			}
		}
	}

	/// <summary>
	/// Deals topple damage while the object rests on its side. It counts as settled only if the
	/// rigidbody's linear and angular speeds are both at most 1 and gravity is nonzero; with no
	/// rigidbody only the gravity test applies.
	/// </summary>
	void OnCollisionStay (Collision collisionInfo) {

		bool settled = true;
		if( (rigidbody && (rigidbody.velocity.magnitude > 1.0f || rigidbody.angularVelocity.magnitude > 1.0f)) || (Physics.gravity.magnitude <= 0.0f) ) {
			settled = false;
		}

		if( settled && m_ToppleDamage > 0.0f ) {
			float localUpDotGravity = Vector3.Dot( Physics.gravity.normalized * -1.0f, transform.up );
			// A dot below 0.707 means local up is tilted more than about 45 degrees from straight
			// against gravity. Staying upright resets the countdown.
			if( localUpDotGravity < 0.707 ) {
				m_ToppleDamageTimer -= Time.deltaTime;
			}
			else {
				m_ToppleDamageTimer = m_ToppleDamageTime;
			}
			
			if( m_ToppleDamageTimer < 0.0f ) {
				// The timer resets after each hit, so a toppled object takes m_ToppleDamage every
				// m_ToppleDamageTime seconds of contact.
				gameObject.SendMessage("OnTakeDamage", m_ToppleDamage, SendMessageOptions.DontRequireReceiver);
				m_ToppleDamageTimer = m_ToppleDamageTime;
			}
		}
	}

	void  Update () {
		float health = 100.0f;
		if( m_Health ) {
			health = m_Health.GetHealth();
		}

		if( m_StaticDamageList != null ) {
			for( int i = 0; i < m_StaticDamageList.Length; ++i ) {
				// A stage triggers once: while enabled and not yet active, and once health is at
				// or below m_HealthStart. Several stages can trigger in the same frame, applied in
				// array order.
				if( m_StaticDamageList[i].m_Enabled &&
				   !m_StaticDamageList[i].m_Active &&	
				   health <= m_StaticDamageList[i].m_HealthStart ) {
					if( m_StaticDamageList[i].m_SwapMaterial ) {
						
						Messenger<GameObject>.Broadcast( "breaksound", gameObject );
						
						
						m_UseWeakPoint = m_StaticDamageList[i].m_WeakPointMaterial;
						
						// Only direct children get the new material.
						foreach( Transform child in transform ) {
							MeshRenderer mr = child.GetComponent<MeshRenderer>();
							if( mr ) {
								mr.material = m_StaticDamageList[i].m_SwapMaterial;
							}
						}
					}
					// Skipped at zero health. Only the child that is m_SwapMesh stays visible,
					// together with its direct children; every other child and its direct children
					// are hidden.
					if( health > 0.0f && m_StaticDamageList[i].m_SwapMesh ) {
						
						Messenger<GameObject>.Broadcast( "breaksound", gameObject );
						
						
						m_UseWeakPoint = m_StaticDamageList[i].m_WeakPointMaterial;
						
						foreach( Transform child in transform ) {
							bool visible = false;
							if( child.gameObject == m_StaticDamageList[i].m_SwapMesh ) {
								visible = true;
							}
							MeshRenderer mr = child.GetComponent<MeshRenderer>();
							if( mr ) {
								mr.enabled = visible;
							}
							foreach( Transform grandChild in child ) {
								mr = grandChild.GetComponent<MeshRenderer>();
								if( mr ) {
									mr.enabled = visible;
								}
							}
						}
					}
					
					// m_SpawnRef blocks a second spawn while the earlier effect still exists.
					if( m_StaticDamageList[i].m_SpawnPrefab &&
					   !m_StaticDamageList[i].m_SpawnRef ) {
						Transform effectRef = (Transform)Instantiate( m_StaticDamageList[i].m_SpawnPrefab, transform.TransformPoint( m_StaticDamageList[i].m_SpawnOffset ), transform.rotation );
						m_StaticDamageList[i].m_SpawnRef = effectRef;
						
						if( m_StaticDamageList[i].m_Parent ) {
							m_StaticDamageList[i].m_SpawnRef.parent = transform;
						}
						
						// Disabling a one-shot stage also keeps the later cleanup branch from
						// running for it.
						if( m_StaticDamageList[i].m_OneShot ) {
							m_StaticDamageList[i].m_Enabled = false;
						}

						if( m_StaticDamageList[i].m_LifeSpan > 0.0f ) {
							Destroy( m_StaticDamageList[i].m_SpawnRef.gameObject, m_StaticDamageList[i].m_LifeSpan );
						}

						foreach( Transform child in effectRef ) {
							if( child.rigidbody ) {
								// Pieces are thrown with random sideways and depth velocity,
								// always upward with y = 1, and with random spin.
								child.rigidbody.velocity = new Vector3( Random.Range( -1.0f, 1.0f ), 1.0f, Random.Range( -0.5f, -1.0f ) );
								child.rigidbody.angularVelocity = Random.onUnitSphere;
							}
						}
					}
					
					// Set even if nothing was spawned, so the stage never triggers again.
					m_StaticDamageList[i].m_Active = true;
				}
				else if( m_StaticDamageList[i].m_SpawnRef &&
				         health < m_StaticDamageList[i].m_HealthEnd && m_StaticDamageList[i].m_HealthEnd > 0.0f ) {
					Destroy( m_StaticDamageList[i].m_SpawnRef.gameObject );
				}
			}
		}

	
	}
}
