/*
 * Base for the level tests. Each instance clears the engine scene, subscribes to the broadcasts
 * the scripts send, and records each one with its value in arrival order until Dispose
 * unsubscribes. The static helpers build tagged objects, advance time in fixed 0.02 s frames,
 * deliver fake collisions, read saved stats and compare vectors within 0.001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the messenger are static: one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Each test builds its own small scene, runs frames and hears what the scripts broadcast.</summary>
public abstract class LevelTest : IDisposable {
	readonly List<(string, object)> m_Heard = new List<(string, object)>();
	readonly List<Action> m_Unlisten = new List<Action>();

	protected LevelTest() {
		Engine.Clear();
		foreach( string name in new[] { "breaksound", "fireballimpactsound", "camtrack", "camtracklock" } ) {
			Listen<GameObject>( name );
		}
		Listen<int>( "score" );
		Listen<bool>( "roundend" );
		foreach( string name in new[] { "roundstart", "zilla killed" } ) {
			// Messages without a value are stored with null; each loop iteration captures its own
			// name, so each listener records the right message name.
			Callback c = () => m_Heard.Add( (name, null) );
			Messenger.AddListener( name, c );
			m_Unlisten.Add( () => Messenger.RemoveListener( name, c ) );
		}
	}

	void Listen<T>( string name ) {
		Callback<T> c = value => m_Heard.Add( (name, value) );
		Messenger<T>.AddListener( name, c );
		m_Unlisten.Add( () => Messenger<T>.RemoveListener( name, c ) );
	}

	/// <summary>
	/// Removes each listener so that broadcasts in later tests do not land in this instance's list.
	/// </summary>
	public void Dispose() { m_Unlisten.ForEach( u => u() ); }

	/// <summary>The values broadcast under that name, in order.</summary>
	protected object[] Heard( string name ) { return m_Heard.Where( h => h.Item1 == name ).Select( h => h.Item2 ).ToArray(); }

	protected static GameObject Make( string tag = "Untagged", Vector3 position = default, Transform parent = null ) {
		GameObject go = new GameObject( tag ) { tag = tag };
		go.transform.position = position;
		go.transform.parent = parent;
		return go;
	}

	protected static void Run( float seconds ) {
		// Time is rounded to a whole number of 0.02 s ticks: Run(0.1) runs 5 ticks, Run(0.14) runs
		// 7 and Run(0.9) runs 45.
		for( int i = 0; i < Math.Round( seconds / 0.02f ); ++i ) {
			Engine.Tick( 0.02f );
		}
	}

	protected static void Hit( GameObject target, GameObject other, Vector3 relativeVelocity, Vector3 point, string message = "OnCollisionEnter" ) {
		// Sends one contact at point with its normal along -x; tests read that normal back as an
		// impact's forward direction.
		target.SendMessage( message, new Collision { transform = other.transform, relativeVelocity = relativeVelocity,
			contacts = new[] { new ContactPoint { point = point, normal = Vector3.right * -1.0f } } } );
	}

	/// <summary>
	/// Stats are read from prefs under the BTC_Pref_ prefix, with 0 when unset.
	/// </summary>
	protected static int Stat( string key ) { return CachedPlayerPrefs.GetInt( "BTC_Pref_" + key, 0 ); }

	protected static void Near( Vector3 expected, Vector3 actual ) {
		Assert.True( (expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual );
	}
}
