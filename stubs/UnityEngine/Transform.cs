// Stand-in of the Unity engine (not the engine): position, rotation, scale and the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform m_Parent;
		readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 position {
			get { return m_Parent != null ? m_Parent.TransformPoint( m_LocalPosition ) : m_LocalPosition; }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint( value ) : value; }
		}

		public Quaternion rotation {
			get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse( m_Parent.rotation ) * value : value; }
		}

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent {
			get { return m_Parent; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Attach( value );
				position = p;
				rotation = r;
			}
		}

		internal void Attach( Transform parent ) {
			m_Parent?.m_Children.Remove( this );
			m_Parent = parent;
			m_Parent?.m_Children.Add( this );
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation( Vector3.right, value ); }
		}
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation( value ); }
		}

		/// <summary>
		/// Only this transform's own localScale is applied, not its parents' scale, unlike Unity,
		/// whose TransformPoint applies the whole chain.
		/// </summary>
		public Vector3 TransformPoint( Vector3 p ) { return position + rotation * Vector3.Scale( localScale, p ); }
		public Vector3 InverseTransformPoint( Vector3 p ) {
			Vector3 local = Quaternion.Inverse( rotation ) * (p - position);
			return new Vector3( local.x / localScale.x, local.y / localScale.y, local.z / localScale.z );
		}

		/// <summary>The direct children by index, as the engine goes: detaching one inside the loop skips the next.</summary>
		public IEnumerator GetEnumerator() {
			for( int i = 0; i < m_Children.Count; ++i ) {
				yield return m_Children[i];
			}
		}
	}
}
