// Stand-in of the Unity engine (not the engine): bodies and box colliders, with no solver and no
// collision detection; the host delivers the contacts.
using System;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool isKinematic = false;
		public bool useGravity = true;
		public float mass = 1f;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void MovePosition( Vector3 position ) { this.position = position; }

		public void AddForce( Vector3 force ) {
			if( !isKinematic ) {
				velocity += force / mass * Time.fixedDeltaTime;
			}
		}

		public void AddForceAtPosition( Vector3 force, Vector3 position ) {
			if( !isKinematic ) {
				AddForce( force );
				angularVelocity += Vector3.Cross( position - this.position, force ) / mass * Time.fixedDeltaTime;
			}
		}

		/// <summary>Pushes the body away from the centre with force·(1 − distance/radius) when within radius.</summary>
		public void AddExplosionForce( float force, Vector3 explosionPosition, float radius ) {
			Vector3 away = position - explosionPosition;
			float distance = away.magnitude;
			if( distance <= radius ) {
				AddForce( away.normalized * force * (1f - distance / radius) );
			}
		}
	}

	/// <summary>An axis-aligned box: position + center, size × localScale.</summary>
	public class Collider : Component {
		public bool isTrigger = false;
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal float[] Min { get { return Corner( -0.5f ); } }
		internal float[] Max { get { return Corner( 0.5f ); } }
		float[] Corner( float side ) {
			Vector3 c = transform.position + center + Vector3.Scale( size, transform.localScale ) * side;
			return new[] { c.x, c.y, c.z };
		}
	}

	public struct RaycastHit {
		public Vector3 point, normal;
	}

	public struct ContactPoint {
		public Vector3 point, normal;
	}

	/// <summary>Made by the host when it delivers a contact.</summary>
	public class Collision {
		public Transform transform;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3( 0, -9.81f, 0 );

		/// <summary>The nearest box face hit within maxDistance; a box holding the origin is not hit.</summary>
		public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance ) {
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 dir = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
			foreach( Collider c in Engine.Live<Collider>() ) {
				float[] min = c.Min, max = c.Max;
				float enter = 0f, exit = float.MaxValue;
				int face = -1;
				for( int i = 0; i < 3; ++i ) {
					if( Math.Abs( d[i] ) < 1e-8f ) {
						if( o[i] < min[i] || o[i] > max[i] ) {
							exit = -1f;
						}
						continue;
					}
					float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
					if( t1 > t2 ) {
						(t1, t2) = (t2, t1);
					}
					if( t1 > enter ) {
						enter = t1;
						face = i;
					}
					exit = Math.Min( exit, t2 );
				}
				if( face >= 0 && enter <= exit && enter <= maxDistance ) {
					float[] n = new float[3];
					n[face] = d[face] > 0f ? -1f : 1f;
					hitInfo = new RaycastHit { point = origin + dir * enter, normal = new Vector3( n[0], n[1], n[2] ) };
					maxDistance = enter;
					found = true;
				}
			}
			return found;
		}

		/// <summary>The colliders whose box comes within radius of the centre.</summary>
		public static Collider[] OverlapSphere( Vector3 position, float radius ) {
			return Array.FindAll( Engine.Live<Collider>(), c => {
				float[] min = c.Min, max = c.Max;
				Vector3 nearest = new Vector3( Math.Clamp( position.x, min[0], max[0] ), Math.Clamp( position.y, min[1], max[1] ), Math.Clamp( position.z, min[2], max[2] ) );
				return (nearest - position).magnitude <= radius;
			} );
		}
	}
}
