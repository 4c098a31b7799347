using UnityEngine;

/// <summary>
/// Health of a breakable or an enemy. Takes the damage messages the scripts send and tells the
/// object's scripts what the damage did: the Caused messages first, then OnDied, or
/// OnDiedCollision when a collision kills. A dead object takes no more damage and is destroyed
/// m_DestroyTime seconds after its death.
/// </summary>
public class HealthScript : MonoBehaviour {

	public float m_HealthMax = 100.0f;
	public float m_DestroyTime = 2.0f;
	float m_Health;

	void Start () {
		m_Health = m_HealthMax;
	}

	public float GetHealth() {
		return m_Health;
	}

	public bool IsDead() {
		return m_Health <= 0.0f;
	}

	void OnTakeDamage( float damage ) {
		TakeDamage( damage, null );
	}

	void OnTakeDamageOverTime( float damage ) {
		if( !IsDead() ) {
			SendMessage( "OnDamageOverTimeCaused", damage, SendMessageOptions.DontRequireReceiver );
			TakeDamage( damage, null );
		}
	}

	void OnTakeDamageExplosion( float damage ) {
		if( !IsDead() ) {
			SendMessage( "OnExplosionDamageCaused", damage, SendMessageOptions.DontRequireReceiver );
			TakeDamage( damage, null );
		}
	}

	void OnCollisionEnter( Collision collisionInfo ) {
		OnTakeDamageCollision( collisionInfo );
	}

	// The damage is the speed of the impact.
	void OnTakeDamageCollision( Collision collisionInfo ) {
		if( !IsDead() ) {
			SendMessage( "OnCollisionDamageCaused", collisionInfo, SendMessageOptions.DontRequireReceiver );
			TakeDamage( collisionInfo.relativeVelocity.magnitude, collisionInfo );
		}
	}

	void TakeDamage( float damage, Collision collisionInfo ) {
		if( IsDead() ) {
			return;
		}
		m_Health = Mathf.Max( m_Health - damage, 0.0f );
		if( IsDead() ) {
			if( collisionInfo != null ) {
				SendMessage( "OnDiedCollision", collisionInfo, SendMessageOptions.DontRequireReceiver );
			}
			else {
				SendMessage( "OnDied", damage, SendMessageOptions.DontRequireReceiver );
			}
			Destroy( gameObject, m_DestroyTime );
		}
	}
}
