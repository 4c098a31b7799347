// Stand-in of the Unity engine (not the engine): the host's calls that run frames and copy objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>Host calls, not Unity's: the scene, the frame loop, invokes, destroys and copies.</summary>
	public static class Engine {
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<(GameObject, float)> s_Destroys = new List<(GameObject, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		internal class Invocation {
			public MonoBehaviour m_Target;
			public string m_Method;
			public float m_Time, m_Rate;
			public Invocation( MonoBehaviour target, string method, float time, float rate ) {
				m_Target = target; m_Method = method; m_Time = time; m_Rate = rate;
			}
		}

		/// <summary>Empties the scene and resets the clock.</summary>
		public static void Clear() {
			foreach( GameObject go in s_Objects ) {
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
		}

		/// <summary>One frame: Start, FixedUpdate, bodies move, Update, due invokes, due destroys.</summary>
		public static void Tick( float deltaTime ) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			MonoBehaviour[] behaviours = Live<MonoBehaviour>();
			foreach( MonoBehaviour b in behaviours.Where( b => b.enabled && !b.m_Started ) ) {
				b.m_Started = true;
				// Start is the only setup call here; Awake and OnEnable, which Unity calls before
				// it, are never called.
				Call( b, "Start", null );
			}
			// FixedUpdate runs once per Tick with the frame's step, unlike Unity, which runs it
			// zero or more times at a fixed interval.
			Run( behaviours, "FixedUpdate" );
			// Bodies only move by their velocity, with no gravity, drag or contacts applied,
			// unlike Unity's physics step.
			foreach( Rigidbody body in Live<Rigidbody>().Where( r => !r.isKinematic ) ) {
				body.position += body.velocity * deltaTime;
			}
			Run( behaviours, "Update" );
			foreach( Invocation i in s_Invokes.ToArray() ) {
				while( s_Invokes.Contains( i ) && i.m_Time <= Time.time ) {
					i.m_Time += i.m_Rate;
					if( i.m_Rate <= 0f ) {
						s_Invokes.Remove( i );
					}
					Call( i.m_Target, i.m_Method, null );
				}
			}
			foreach( (GameObject, float) due in s_Destroys.Where( d => d.Item2 <= Time.time ).ToArray() ) {
				s_Destroys.Remove( due );
				DestroyNow( due.Item1 );
			}
		}

		static void Run( MonoBehaviour[] behaviours, string method ) {
			foreach( MonoBehaviour b in behaviours ) {
				if( b && b.enabled && b.m_Started && b.gameObject.activeInHierarchy ) {
					Call( b, method, null );
				}
			}
		}

		internal static T[] Live<T>() where T : Component {
			return s_Objects.Where( o => o.activeInHierarchy ).SelectMany( o => o.m_Components.OfType<T>() ).ToArray();
		}

		/// <summary>Calls the method of that name, public or not, with the value when it takes one parameter.</summary>
		internal static void Call( MonoBehaviour target, string name, object value ) {
			if( !s_Methods.TryGetValue( (target.GetType(), name), out MethodInfo method ) ) {
				for( Type t = target.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType ) {
					method = t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly )
						.FirstOrDefault( m => m.Name == name && m.GetParameters().Length <= 1 );
				}
				s_Methods[(target.GetType(), name)] = method;
			}
			object[] args = method?.GetParameters().Length == 1 ? new[] { value } : null;
			method?.Invoke( target, BindingFlags.DoNotWrapExceptions, null, args, null );
		}

		internal static void ScheduleDestroy( GameObject go, float delay ) { s_Destroys.Add( (go, Time.time + delay) ); }

		/// <summary>OnDisable first (it may detach children), then the children, then the object leaves the scene.</summary>
		static void DestroyNow( GameObject go ) {
			if( go.m_Destroyed ) {
				return;
			}
			if( go.activeInHierarchy ) {
				foreach( MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>() ) {
					// Only OnDisable is sent; Unity also sends OnDestroy, which no object gets
					// here.
					Call( b, "OnDisable", null );
				}
			}
			foreach( Transform child in go.transform.Cast<Transform>().ToArray() ) {
				DestroyNow( child.gameObject );
			}
			go.transform.Attach( null );
			go.m_Destroyed = true;
			go.m_Components.ForEach( c => c.m_Destroyed = true );
			s_Objects.Remove( go );
			s_Invokes.RemoveAll( i => i.m_Target.gameObject == go );
		}

		/// <summary>Copies a GameObject with its children; references inside the copied hierarchy point at the copies.</summary>
		internal static Object Clone( Object original ) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyHierarchy( original as GameObject ?? ((Component)original).gameObject, null, map );
			root.m_ActiveSelf = true;
			foreach( KeyValuePair<Object, Object> pair in map.Where( p => p.Key is Component && !(p.Key is Transform) ) ) {
				CopyFields( pair.Key, pair.Value, map );
				(pair.Value as MonoBehaviour)?.m_Started = false;
			}
			return map[original];
		}

		static GameObject CopyHierarchy( GameObject from, Transform parent, Dictionary<Object, Object> map ) {
			GameObject to = new GameObject( from.name ) { tag = from.tag, m_ActiveSelf = from.m_ActiveSelf };
			to.transform.Attach( parent );
			to.transform.m_LocalPosition = from.transform.m_LocalPosition;
			to.transform.m_LocalRotation = from.transform.m_LocalRotation;
			to.transform.localScale = from.transform.localScale;
			map[from] = to;
			map[from.transform] = to.transform;
			foreach( Component c in from.m_Components.Skip( 1 ) ) {
				Component copy = (Component)Activator.CreateInstance( c.GetType() );
				copy.gameObject = to;
				copy.name = to.name;
				to.m_Components.Add( copy );
				map[c] = copy;
			}
			foreach( Transform child in from.transform ) {
				CopyHierarchy( child.gameObject, to.transform, map );
			}
			return to;
		}

		static void CopyFields( object from, object to, Dictionary<Object, Object> map ) {
			for( Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType ) {
				foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
					f.SetValue( to, Remap( f.GetValue( from ), map ) );
				}
			}
		}

		/// <summary>An object of the copied hierarchy becomes its copy; an array of a serializable class gets its own elements.</summary>
		static object Remap( object value, Dictionary<Object, Object> map ) {
			if( value is Object o && map.TryGetValue( o, out Object copy ) ) {
				return copy;
			}
			Type element = value?.GetType().GetElementType();
			if( value is Array array && element.IsClass && element.IsDefined( typeof(SerializableAttribute), false ) ) {
				Array own = Array.CreateInstance( element, array.Length );
				for( int i = 0; i < array.Length; ++i ) {
					object item = Activator.CreateInstance( element );
					CopyFields( array.GetValue( i ), item, map );
					own.SetValue( item, i );
				}
				return own;
			}
			// Any other array, such as a Transform[], is shared between original and copy, whereas
			// Unity's Instantiate gives the copy its own array.
			return value;
		}
	}
}
