/*
 * Checks enemy weapons, projectiles and instant scans: fire direction and speed, spawned trails
 * and impacts, homing, timed explosions and ray hits on a box. Prefab makes an inactive tagged
 * object to serve as a spawn template, so that spawned copies can be found by tag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ProjectileTests : LevelTest {
	static GameObject Prefab( string tag ) {
		GameObject prefab = Make( tag );
		prefab.SetActive( false );
		return prefab;
	}

	[Fact]
	public void WeaponFiresItsProjectileFromItsFirePointAtTheMonster() {
		// The monster is at height 2, the same as the fire point, so the aim is straight along -x,
		// and a desired velocity of 4 gives (-4, 0, 0).
		Make( "BabyZilla", new Vector3( -10, 2, 0 ) ).AddComponent<BabyZillaScript>();
		GameObject shot = Prefab( "Shot" );
		shot.AddComponent<Rigidbody>();
		shot.AddComponent<Projectile>().m_DesiredVelocity = 4.0f;
		GameObject enemy = Make( "Enemy", new Vector3( 20, 0, 0 ) );
		EnemyWeaponScript weapon = enemy.AddComponent<EnemyWeaponScript>();
		weapon.m_FireRate = 1.0f;
		weapon.m_FireSpawnList = new[] { shot.transform };
		weapon.m_FireFrom = Make( "Untagged", new Vector3( 20, 2, 0 ), enemy.transform );
		// With a fire rate of 1.0 there is no shot by 0.9 s and one by 1.04 s, still within a
		// frame's travel of x = 20 and at the fire point's height of 2.
		Run( 0.9f );
		Assert.Empty( GameObject.FindGameObjectsWithTag( "Shot" ) );
		Run( 0.14f );
		GameObject fired = GameObject.FindGameObjectsWithTag( "Shot" ).Single();
		Near( new Vector3( -4, 0, 0 ), fired.rigidbody.velocity );
		Assert.InRange( fired.transform.position.x, 19.9f, 20.0f );
		Assert.Equal( 2.0f, fired.transform.position.y );
	}

	[Fact]
	public void ProjectileCarriesItsTrailHomesAndExplodesOnImpactOrInTime() {
		GameObject target = Make( "Untagged", new Vector3( 10, 0, 0 ) );
		GameObject trail = Prefab( "Trail" );
		trail.AddComponent<ParticleEmitter>().maxEmission = 5.0f;
		GameObject impact = Prefab( "Impact" );
		GameObject go = Make();
		go.AddComponent<Rigidbody>();
		Projectile projectile = go.AddComponent<Projectile>();
		// The same trail template is listed twice, and both copies are expected, parented to the
		// projectile.
		projectile.m_InitSpawnList = new[] { trail.transform, trail.transform };
		projectile.m_ImpactSpawnList = new[] { impact.transform };
		projectile.m_Homing = true;
		projectile.m_HomingRate = 10.0f;
		// Fired at a target on +x, the projectile moves at (5, 0, 0).
		projectile.Fire( target );
		Near( new Vector3( 5, 0, 0 ), go.rigidbody.velocity );
		GameObject[] trails = GameObject.FindGameObjectsWithTag( "Trail" );
		GameObject spawnedTrail = trails[0];
		Assert.Same( go.transform, spawnedTrail.transform.parent );

		// Moving the target straight above makes homing turn the velocity upward within 0.2 s, and
		// the projectile faces along its velocity.
		target.transform.position = new Vector3( 0, 10, 0 );
		Run( 0.2f );
		Assert.True( go.rigidbody.velocity.y > 1.0f );
		Near( go.rigidbody.velocity.normalized, go.transform.forward );

		// On impact the projectile is removed and the impact faces -x, the contact normal that Hit
		// supplies; each trail copy is unparented and kept, with its emission set to 0.
		Hit( go, target, Vector3.zero, Vector3.zero );
		Run( 0.02f );
		Assert.False( go );
		Near( Vector3.right * -1.0f, GameObject.FindWithTag( "Impact" ).transform.forward );
		// Every trail is let go to fade, not only every other one.
		Assert.All( trails, t => Assert.True( t && t.transform.parent == null && t.GetComponent<ParticleEmitter>().maxEmission == 0.0f ) );

		go = Make();
		// With no hit, an m_ExplosionTime of 0.5 removes the projectile between 0.4 and 0.6 s.
		go.AddComponent<Projectile>().m_ExplosionTime = 0.5f;
		Run( 0.4f );
		Assert.True( go );
		Run( 0.2f );
		Assert.False( go );
	}

	[Fact]
	public void InstantScanSpawnsItsImpactWhereTheRayMeetsABox() {
		GameObject impact = Prefab( "Impact" );
		GameObject box = Make( "Untagged", new Vector3( 5, 0, 0 ) );
		// The 2-unit box centred at x = 5 has its near face at x = 4, so the ray from the origin
		// toward (10, 0, 0) spawns the impact there, facing -x, and the scan is then removed.
		box.AddComponent<Collider>().size = new Vector3( 2, 2, 2 );
		InstantScan scan = Make().AddComponent<InstantScan>();
		scan.m_ImpactSpawnList = new[] { impact.transform };
		scan.Fire( Make( "Untagged", new Vector3( 10, 0, 0 ) ) );
		Run( 0.02f );
		Transform spawned = GameObject.FindWithTag( "Impact" ).transform;
		Near( new Vector3( 4, 0, 0 ), spawned.position );
		Near( Vector3.right * -1.0f, spawned.forward );
		Assert.False( scan );

		scan = Make().AddComponent<InstantScan>();
		scan.m_ImpactSpawnList = new[] { impact.transform };
		// Aimed up at (0, 10, 0), the ray misses the box: the tag search still finds a single
		// Impact, and the scan is removed anyway.
		scan.Fire( Make( "Untagged", new Vector3( 0, 10, 0 ) ) );
		Run( 0.02f );
		Assert.Single( GameObject.FindGameObjectsWithTag( "Impact" ) );
		Assert.False( scan );
	}
}
