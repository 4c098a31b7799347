// Stand-in of the Unity engine (not the engine): objects, components and the messages between them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		public string name;
		internal bool m_Destroyed;

		/// <summary>False for null and for a destroyed object.</summary>
		public static implicit operator bool( Object o ) { return !ReferenceEquals( o, null ) && !o.m_Destroyed; }

		public static Object Instantiate( Object original ) { return Engine.Clone( original ); }
		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) {
			Object copy = Engine.Clone( original );
			Transform t = copy is GameObject go ? go.transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		/// <summary>Destroys a GameObject with its children at the end of the frame, or t seconds later.</summary>
		public static void Destroy( Object obj, float t = 0f ) { Engine.ScheduleDestroy( (GameObject)obj, t ); }
	}

	public class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		public string tag = "Untagged";

		public GameObject( string name ) {
			this.name = name;
			AddComponent<Transform>();
			Engine.s_Objects.Add( this );
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		internal bool activeInHierarchy {
			get { return m_ActiveSelf && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Inactive objects and their children get no frame calls or messages and are not found by tag.</summary>
		public void SetActive( bool value ) { m_ActiveSelf = value; }

		/// <summary>As the engine's serializer does, the new component's public arrays start empty.</summary>
		public T AddComponent<T>() where T : Component, new() {
			// The new component gets no Awake or OnEnable call here; Unity calls them as it is
			// added to an active object.
			T c = new T();
			c.gameObject = this;
			c.name = name;
			foreach( FieldInfo f in typeof(T).GetFields( BindingFlags.Public | BindingFlags.Instance ) ) {
				if( f.FieldType.IsArray && f.GetValue( c ) == null ) {
					f.SetValue( c, Array.CreateInstance( f.FieldType.GetElementType(), 0 ) );
				}
			}
			m_Components.Add( c );
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent( typeof(T) ); }
		public Component GetComponent( Type type ) { return m_Components.FirstOrDefault( c => type.IsInstanceOfType( c ) ); }

		public static GameObject FindWithTag( string tag ) { return FindGameObjectsWithTag( tag ).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag( string tag ) { return FindWithTag( tag ); }
		/// <summary>
		/// A tag that is not defined just finds nothing here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag( string tag ) {
			return Engine.s_Objects.Where( o => o.tag == tag && o.activeInHierarchy ).ToArray();
		}

		/// <summary>Calls each method of that name on this object's MonoBehaviours, with the value when it takes one.</summary>
		public void SendMessage( string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver ) {
			if( !activeInHierarchy ) {
				return;
			}
			// The options argument is ignored, so a message with no receiver passes silently;
			// Unity logs an error for RequireReceiver.
			foreach( MonoBehaviour b in m_Components.OfType<MonoBehaviour>().ToArray() ) {
				Engine.Call( b, methodName, value );
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent( Type type ) { return gameObject.GetComponent( type ); }
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

		/// <summary>This object's own, then its descendants'.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			// Components on inactive children are included too, unlike Unity, whose default leaves
			// them out.
			List<T> found = gameObject.m_Components.OfType<T>().ToList();
			foreach( Transform child in transform ) {
				found.AddRange( child.GetComponentsInChildren<T>() );
			}
			return found.ToArray();
		}

		public void SendMessage( string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver ) {
			gameObject.SendMessage( methodName, value, options );
		}

		/// <summary>SendMessage on this object, then on each parent.</summary>
		public void SendMessageUpwards( string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver ) {
			for( Transform t = transform; t != null; t = t.parent ) {
				t.SendMessage( methodName, value, options );
			}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_Started;

		public void Invoke( string methodName, float time ) { Engine.s_Invokes.Add( new Engine.Invocation( this, methodName, Time.time + time, 0f ) ); }
		public void InvokeRepeating( string methodName, float time, float repeatRate ) {
			Engine.s_Invokes.Add( new Engine.Invocation( this, methodName, Time.time + time, repeatRate ) );
		}
		public void CancelInvoke( string methodName ) {
			Engine.s_Invokes.RemoveAll( i => i.m_Target == this && i.m_Method == methodName );
		}
	}
}
