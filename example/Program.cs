// Plays the host's part, as the engine would: builds one level with the real scripts, runs its
// frames, and delivers the contacts of thrown launchables until the round ends.
using System;
using System.Linq;
using UnityEngine;

static class Program {
	static GameObject Make( string name, string tag, Vector3 position ) {
		GameObject go = new GameObject( name ) { tag = tag };
		go.transform.position = position;
		return go;
	}

	static GameObject MakeBuilding( string name, Vector3 position, Transform points, Transform dust ) {
		GameObject building = Make( name, "Building", position );
		building.AddComponent<Rigidbody>();
		// The box is 2×10×2 around the position, so a building at y = 5 spans y 0 to 10.
		building.AddComponent<Collider>().size = new Vector3( 2, 10, 2 );
		building.AddComponent<HealthScript>().m_HealthMax = 50.0f;
		Make( name + " mesh", "Untagged", position ).AddComponent<MeshRenderer>().transform.parent = building.transform;
		BreakableScript breakable = building.AddComponent<BreakableScript>();
		breakable.m_PointsPrefab = points;
		breakable.m_StaticDamageList = new[] { new BreakableScript.StaticDamageInfo {
			m_Enabled = true, m_HealthStart = 25.0f, m_SwapMaterial = new Material { name = "cracked" },
			m_SpawnPrefab = dust, m_SpawnOffset = Vector3.up * 5.0f, m_Parent = true } };
		return building;
	}

	static void Main() {
		foreach( string e in new[] { "breaksound", "fireballimpactsound", "camtrack", "camtracklock" } ) {
			// The go ? test uses Object's bool conversion, so a null or destroyed object prints
			// "null".
			Messenger<GameObject>.AddListener( e, go => Console.WriteLine( e + ": " + (go ? go.name : "null") ) );
		}
		foreach( string e in new[] { "roundstart", "zilla killed" } ) {
			Messenger.AddListener( e, () => Console.WriteLine( e ) );
		}
		Messenger<int>.AddListener( "score", score => Console.WriteLine( "score: " + score ) );
		// Stays null until roundend is broadcast, and the frame loop below runs until then.
		bool? result = null;
		Messenger<bool>.AddListener( "roundend", success => { result = success; Console.WriteLine( "roundend: " + success ); } );

		// Camera.main finds this camera by its tag. With no rotation it looks along +z, so the
		// Block's centre (6,5,0) lies 40 ahead and maps to viewport about (0.57, 0.5).
		Make( "Main Camera", "MainCamera", new Vector3( 0, 5, -40 ) ).AddComponent<Camera>();
		Make( "BabyZilla", "BabyZilla", new Vector3( -10, 0, 0 ) ).AddComponent<BabyZillaScript>();
		Make( "Round", "Untagged", Vector3.zero ).AddComponent<RoundTrackingPrefab>();
		Make( "Cloud", "Untagged", new Vector3( 0, 40, 50 ) ).AddComponent<CloudScript>().m_MoveRate = Vector3.right * 5.0f;

		GameObject points = Make( "Points", "Points", Vector3.zero );
		points.AddComponent<GUIText>();
		points.AddComponent<PointsScript>();
		points.AddComponent<GUITextToWorldScript>();
		points.AddComponent<GUITextAltFontScript>().m_AltFont = new Font { name = "alt" };
		points.AddComponent<TextColorScript>();
		// Points, dust, fireball and tank are inactive templates: frames and messages skip them
		// and the tag search does not list them. Copies made by Instantiate start active.
		points.SetActive( false );
		GameObject dust = Make( "Dust", "Untagged", Vector3.zero );
		dust.AddComponent<ParticleEmitter>();
		dust.SetActive( false );

		GameObject projectile = Make( "Fireball", "Untagged", Vector3.zero );
		projectile.AddComponent<Rigidbody>();
		Projectile shot = projectile.AddComponent<Projectile>();
		shot.m_ExplosionTime = 0.8f;
		shot.m_SplashDamageRadius = 3.0f;
		projectile.SetActive( false );

		GameObject enemy = Make( "Tank", "Enemy", Vector3.zero );
		enemy.AddComponent<Rigidbody>();
		enemy.AddComponent<Collider>();
		enemy.AddComponent<HealthScript>().m_HealthMax = 30.0f;
		enemy.AddComponent<BreakableScript>();
		enemy.AddComponent<EnemyScript>();
		EnemyWeaponScript weapon = enemy.AddComponent<EnemyWeaponScript>();
		weapon.m_FireRate = 1.0f;
		// The projectile lies outside the tank's hierarchy, so copied tanks share this very array
		// and this template.
		weapon.m_FireSpawnList = new[] { projectile.transform };
		enemy.SetActive( false );

		GameObject spawner = Make( "Spawner", "Untagged", new Vector3( 14, 0, 0 ) );
		spawner.AddComponent<MeshRenderer>();
		spawner.AddComponent<EnemySpawnerScript>().m_SpawnList = new[] { new EnemySpawnerScript.SpawnInfo {
			m_Enabled = true, m_SpawnPrefab = enemy.transform, m_SpawnTime = 0.5f, m_EnemySpeed = 1.0f } };

		GameObject[] buildings = {
			MakeBuilding( "Tower", new Vector3( 0, 5, 0 ), points.transform, dust.transform ),
			MakeBuilding( "Block", new Vector3( 6, 5, 0 ), points.transform, dust.transform ) };

		for( int frame = 1; result == null; ++frame ) {
			// Tick runs first, so every HealthScript's Start has set its health before IsDead is
			// read. Before Start its health is 0, which reads as dead.
			Engine.Tick( 0.02f );
			// Every half second a launchable is thrown; it strikes each standing building in turn.
			GameObject[] standing = buildings.Where( b => b && !b.GetComponent<HealthScript>().IsDead() ).ToArray();
			if( frame % 25 == 0 && standing.Length > 0 ) {
				// A fresh LaunchableScript is made for each throw, so its combo count starts again
				// from 0.
				GameObject fireball = Make( "Launchable", "Launchable", new Vector3( -5, 5, 0 ) );
				fireball.AddComponent<LaunchableScript>();
				foreach( GameObject building in standing ) {
					// HealthScript's own part takes 12, the length of relativeVelocity, per hit.
					// So 50 health goes to 38, 26, 14 and 2, and reaches 0 on the fifth hit.
					building.SendMessage( "OnCollisionEnter", new Collision {
						transform = fireball.transform, relativeVelocity = new Vector3( 12, 0, 0 ),
						contacts = new[] { new ContactPoint { point = building.transform.position, normal = Vector3.right * -1.0f } } } );
				}
				// Destroy only queues the launchable; it leaves the scene in the destroy pass at
				// the end of the next Tick.
				UnityEngine.Object.Destroy( fireball );
				// Only active objects tagged Points are found, so the template is skipped, and
				// popups with empty text are dropped.
				string[] texts = GameObject.FindGameObjectsWithTag( "Points" ).Select( p => p.guiText.text ).Where( t => t != "" ).ToArray();
				Console.WriteLine( "popups: " + string.Join( ", ", texts ) );
			}
		}

		// Read through the cache, falling back to PlayerPrefs and then to 0 for a key never set.
		foreach( string key in new[] { "FireBallDamageValue", "CollDamageValue", "ExplosiveDamageValue", "RoundBuildingsDestroyed", "RoundEnemiesDestroyed" } ) {
			Console.WriteLine( "BTC_Pref_" + key + ": " + CachedPlayerPrefs.GetInt( "BTC_Pref_" + key, 0 ) );
		}
		Console.WriteLine( result.Value ? "Round won" : "Round lost" );
	}
}
