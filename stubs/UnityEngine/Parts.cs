// Stand-in of the Unity engine (not the engine): renderers, text, sound, camera, log and saved
// settings, with nothing drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		public Color color = Color.white;
		public int renderQueue = 2000;
	}

	public class Font : Object {
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material m_Material;
		/// <summary>Made on first use.</summary>
		public Material material { get { return m_Material ??= new Material(); } set { m_Material = value; } }
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
	}

	public class GUIText : Behaviour {
		public string text = "";
		public Font font;
		Material m_Material;
		public Material material { get { return m_Material ??= new Material(); } set { m_Material = value; } }
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class ParticleEmitter : Component {
		public float minEmission, maxEmission;
	}

	public class AudioSource : Behaviour {
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	/// <summary>Looks along its +z.</summary>
	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float aspect = 16f / 9f;

		/// <summary>The live camera tagged "MainCamera".</summary>
		public static Camera main { get { return GameObject.FindWithTag( "MainCamera" )?.GetComponent<Camera>(); } }

		/// <summary>(0,0) bottom left to (1,1) top right; z is the depth in front of the camera.</summary>
		public Vector3 WorldToViewportPoint( Vector3 position ) {
			Vector3 local = Quaternion.Inverse( transform.rotation ) * (position - transform.position);
			float halfHeight = local.z * (float)Math.Tan( fieldOfView * Math.PI / 360.0 );
			return new Vector3( 0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z );
		}
	}

	public static class Debug {
		public static void Log( object message ) { Console.WriteLine( message ); }
	}

	/// <summary>Kept in memory only.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();
		public static int GetInt( string key, int defaultValue = 0 ) { return s_Ints.TryGetValue( key, out int v ) ? v : defaultValue; }
		public static void SetInt( string key, int value ) { s_Ints[key] = value; }
	}
}
