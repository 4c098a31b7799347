// Stand-in of the Unity engine (not the engine): the value types and math helpers that src/ uses.
using System;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2( float x, float y ) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
		public static Vector3 one { get { return new Vector3( 1, 1, 1 ); } }
		public static Vector3 up { get { return new Vector3( 0, 1, 0 ); } }
		public static Vector3 right { get { return new Vector3( 1, 0, 0 ); } }
		public static Vector3 forward { get { return new Vector3( 0, 0, 1 ); } }

		public float magnitude { get { return (float)Math.Sqrt( x * x + y * y + z * z ); } }
		public Vector3 normalized { get { Vector3 v = this; v.Normalize(); return v; } }
		public void Normalize() {
			float m = magnitude;
			this = m > 1e-5f ? this / m : zero;
		}

		public static float Dot( Vector3 a, Vector3 b ) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross( Vector3 a, Vector3 b ) {
			return new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
		}
		public static Vector3 Lerp( Vector3 a, Vector3 b, float t ) {
			t = Math.Clamp( t, 0f, 1f );
			return a + (b - a) * t;
		}
		internal static Vector3 Scale( Vector3 a, Vector3 b ) { return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z ); }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
		public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
		public static Vector3 operator *( float d, Vector3 a ) { return a * d; }
		public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }

		internal N.Vector3 N { get { return new N.Vector3( x, y, z ); } }
		internal static Vector3 From( N.Vector3 v ) { return new Vector3( v.X, v.Y, v.Z ); }
		public override string ToString() { return "(" + x.ToString( "0.00" ) + ", " + y.ToString( "0.00" ) + ", " + z.ToString( "0.00" ) + ")"; }
	}

	public struct Quaternion {
		internal N.Quaternion q;
		Quaternion( N.Quaternion q ) { this.q = q; }

		public static Quaternion identity { get { return new Quaternion( N.Quaternion.Identity ); } }
		public static Quaternion Inverse( Quaternion r ) { return new Quaternion( N.Quaternion.Inverse( r.q ) ); }

		/// <summary>+z onto forward with +y kept as near to world up as it can be.</summary>
		public static Quaternion LookRotation( Vector3 forward ) {
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross( Vector3.up, f ).normalized;
			if( r.magnitude < 0.5f ) {
				r = Vector3.right;
			}
			Vector3 u = Vector3.Cross( f, r );
			N.Matrix4x4 m = new N.Matrix4x4( r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1 );
			return new Quaternion( N.Quaternion.CreateFromRotationMatrix( m ) );
		}

		/// <summary>The shortest turn of from onto to.</summary>
		internal static Quaternion FromToRotation( Vector3 from, Vector3 to ) {
			Vector3 a = from.normalized, b = to.normalized;
			Vector3 c = Vector3.Cross( a, b );
			float w = 1f + Vector3.Dot( a, b );
			if( w < 1e-5f ) {
				return new Quaternion( N.Quaternion.CreateFromAxisAngle( N.Vector3.UnitY, (float)Math.PI ) );
			}
			return new Quaternion( N.Quaternion.Normalize( new N.Quaternion( c.x, c.y, c.z, w ) ) );
		}

		public static Vector3 operator *( Quaternion r, Vector3 v ) { return Vector3.From( N.Vector3.Transform( v.N, r.q ) ); }
		public static Quaternion operator *( Quaternion a, Quaternion b ) { return new Quaternion( a.q * b.q ); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color( float r, float g, float b, float a = 1f ) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color( 1, 1, 1 ); } }
		public static Color red { get { return new Color( 1, 0, 0 ); } }
	}

	public static class Mathf {
		public static float Sin( float f ) { return (float)Math.Sin( f ); }
		public static float Abs( float f ) { return Math.Abs( f ); }
		public static float Min( float a, float b ) { return Math.Min( a, b ); }
		public static float Max( float a, float b ) { return Math.Max( a, b ); }
	}

	public static class Random {
		static readonly System.Random s_Random = new System.Random();
		/// <summary>
		/// Unity's Random.value and float Random.Range can return their upper bound, but
		/// System.Random.NextDouble stays below 1, so in this stub value never reaches 1 and Range
		/// never reaches max.
		/// </summary>
		public static float value { get { return (float)s_Random.NextDouble(); } }
		public static float Range( float min, float max ) { return min + (max - min) * value; }
		public static Vector3 onUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3( Range( -1, 1 ), Range( -1, 1 ), Range( -1, 1 ) );
				} while( v.magnitude < 0.01f || v.magnitude > 1f );
				return v.normalized;
			}
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
	}
}
