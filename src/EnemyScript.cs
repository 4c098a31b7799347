/*
 * Drives one enemy: a kinematic body that slides left at m_Speed until a collision turns it
 * physical or damages it. It is removed once off-screen and more than 20 units left of the
 * BabyZilla object, and its sound fades with the angle from the camera. Start needs an object
 * tagged BabyZilla and a HealthScript, because FixedUpdate and the collision code use them
 * unguarded.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour {
	public bool m_CanKillZilla = false;
	public bool m_DirectionFollowsVelocity = false;

	BabyZillaScript m_BabyZillaRef = null;

	public float m_LifeSpan = 60.0f;
	public float m_Speed = 1.0f;
	public float m_SoundVolume = 0.5f;
	public bool m_OneShot = true;
	public bool m_KillOffscreen = true;
	bool m_Offscreen = true;
	HealthScript m_Health = null;

	// Use this for initialization
	void Start () {
		m_BabyZillaRef = GameObject.FindWithTag( "BabyZilla" ).GetComponent<BabyZillaScript>();
		if( m_Speed > 0.0f ) {
			// A positive speed means scripted motion; FixedUpdate then moves the body with
			// MovePosition.
			rigidbody.isKinematic = true;
		}

		m_Health = (HealthScript)GetComponent(typeof(HealthScript));

		if( audio && audio.enabled ) {
			audio.Play();
		}
	}

	protected virtual void FixedUpdate() {
		if( m_DirectionFollowsVelocity ) {
			if( rigidbody.velocity.magnitude > 1.0f ) {
				Vector3 dir = rigidbody.velocity;
				dir.z = 0.0f;
				dir.Normalize();
				// Absolute values keep the facing in the +x, +y quadrant whichever way it travels.
				dir.x = Mathf.Abs( dir.x );
				dir.y = Mathf.Abs( dir.y );
				transform.right = dir;
			}
		}
		if( !m_Health.IsDead() ) {
			if( rigidbody.isKinematic && m_Speed > 0.0f ) {
				rigidbody.MovePosition( rigidbody.position - Vector3.right * m_Speed * Time.deltaTime );
			}
		}
	}

	void OnCollisionEnter (Collision collisionInfo) {
		if( transform.tag == "Enemy" ) {
			if( m_OneShot ) {
				if( collisionInfo.transform.tag == "Launchable" ) {

					rigidbody.isKinematic = false;

					Vector3 explosionPoint = collisionInfo.contacts[0].point;
					// The blast center is moved 5 units below the enemy, so the knock-back pushes
					// it upward.
					explosionPoint.y = transform.position.y - 5.0f;

					rigidbody.AddExplosionForce( 100.0f, explosionPoint, 20.0f  );
					rigidbody.AddForce( Vector3.up * 25.0f );
				}
				else {
					// The damage is one less than current health, sent together with the collision
					// for the death-collision handling.
					gameObject.SendMessage("OnTakeDamage", m_Health.GetHealth() - 1, SendMessageOptions.DontRequireReceiver);
					gameObject.SendMessage("OnTakeDamageCollision", collisionInfo, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if( collisionInfo.transform.tag != "Launchable" && rigidbody.useGravity ) {
			gameObject.SendMessage("OnTakeDamage", m_Health.GetHealth() - 1, SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("OnTakeDamageCollision", collisionInfo, SendMessageOptions.DontRequireReceiver);
		}
		else if( m_DirectionFollowsVelocity && rigidbody.isKinematic ) {
			rigidbody.isKinematic = false;
			rigidbody.velocity = -(Vector3.right * m_Speed * 2.0f);
			Messenger<GameObject>.Broadcast( "camtrack", gameObject );

		}
	}

	void OnBecameVisible() {
		m_Offscreen = false;
	}

	void OnBecameInvisible() {
		m_Offscreen = true;
	}

	// Update is called once per frame
	void Update () {
		if( m_KillOffscreen && m_BabyZillaRef && m_Offscreen ) {
			// Only enemies that are off-screen and well behind are culled. A still-alive kinematic
			// one with m_CanKillZilla also reports "zilla killed".
			if( transform.position.x < m_BabyZillaRef.transform.position.x - 20.0f ) {

				if( m_CanKillZilla && !m_Health.IsDead() && rigidbody && rigidbody.isKinematic ) {
					Messenger.Broadcast("zilla killed");
				}
				Destroy( gameObject );
			}
		}

		if( audio ) {
			Vector3 toPerson = transform.position - Camera.main.transform.position;
			toPerson.Normalize();

			float dot = Vector3.Dot( Camera.main.transform.forward, toPerson );

			// The squared dot falls off with angle: 60 degrees off the view axis gives 0.25 of
			// m_SoundVolume. Because the value is squared, an enemy behind the camera is loud too.
			audio.volume = m_SoundVolume * (dot * dot);
		}
	}
}
