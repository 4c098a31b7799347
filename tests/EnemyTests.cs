/*
 * Checks enemy walking, launching, death and removal, plus the enemy spawner's timing, speed and
 * round-failure check. The constructor puts a BabyZilla in each scene. Enemy builds a walking
 * enemy with 30 health and speed 2. FailsAfterTheLastEnemy runs a spawner scene of its own and
 * counts "zilla killed" broadcasts against a count taken first, since the heard list survives
 * Engine.Clear.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : LevelTest {
	static GameObject Enemy( Vector3 position ) {
		GameObject enemy = Make( "Enemy", position );
		enemy.AddComponent<Rigidbody>();
		enemy.AddComponent<Collider>();
		enemy.AddComponent<HealthScript>().m_HealthMax = 30.0f;
		enemy.AddComponent<EnemyScript>().m_Speed = 2.0f;
		return enemy;
	}

	public EnemyTests() {
		Make( "BabyZilla" ).AddComponent<BabyZillaScript>();
	}

	[Fact]
	public void EnemyMovesIsLaunchedThenKilledAndIsRemovedOffscreenBehindTheMonster() {
		GameObject enemy = Enemy( new Vector3( 10, 0, 0 ) );
		// Speed 2 for 1 s moves the enemy from x = 10 to x = 8, toward -x, and it walks as a
		// kinematic body.
		Run( 1.0f );
		Near( new Vector3( 8, 0, 0 ), enemy.transform.position );
		Assert.True( enemy.rigidbody.isKinematic );

		// A Launchable hit frees the body and sends it upward without killing it; the Ground hit
		// that follows kills it.
		Hit( enemy, Make( "Launchable" ), Vector3.right, enemy.transform.position );
		Assert.False( enemy.rigidbody.isKinematic );
		Assert.True( enemy.rigidbody.velocity.y > 0.0f );
		Assert.False( enemy.GetComponent<HealthScript>().IsDead() );
		Hit( enemy, Make( "Ground" ), Vector3.right, enemy.transform.position );
		Assert.True( enemy.GetComponent<HealthScript>().IsDead() );

		// Both enemies sit at x = -20.5. After 0.5 s the one that can kill the monster is gone and
		// "zilla killed" is heard once, while the one told it became visible is kept.
		GameObject killer = Enemy( new Vector3( -20.5f, 0, 0 ) );
		killer.GetComponent<EnemyScript>().m_CanKillZilla = true;
		GameObject seen = Enemy( new Vector3( -20.5f, 0, 0 ) );
		seen.SendMessage( "OnBecameVisible" );
		Run( 0.5f );
		Assert.False( killer );
		Assert.True( seen );
		Assert.Single( Heard( "zilla killed" ) );
	}

	[Fact]
	public void SpawnerSpawnsFasterAndFailsTheRoundUnlessItWasWon() {
		GameObject prefab = Enemy( Vector3.zero );
		prefab.SetActive( false );
		GameObject spawner = Make( "Untagged", new Vector3( 30, 0, 0 ) );
		spawner.AddComponent<MeshRenderer>();
		EnemySpawnerScript spawning = spawner.AddComponent<EnemySpawnerScript>();
		EnemySpawnerScript.SpawnInfo info = new EnemySpawnerScript.SpawnInfo { m_Enabled = true, m_SpawnPrefab = prefab.transform,
			m_SpawnOffset = new Vector3( 0, 0, 5 ), m_SpawnTime = 1.0f, m_LoopSpawn = true, m_EnemySpeed = 3.0f };
		spawning.m_SpawnList = new[] { info };
		spawning.m_DifficultyStep = 0.5f;
		// With a spawn time of 1.0 there is nothing by 0.9 s and one enemy by 1.02 s. It appears
		// at the spawner's (30, 0, 0) plus the offset (0, 0, 5), with the spawn speed of 3 copied
		// onto it, and the next spawn time then lies between 2.5 and 3.5.
		Run( 0.9f );
		Assert.Empty( GameObject.FindGameObjectsWithTag( "Enemy" ) );
		Run( 0.12f );
		GameObject enemy = GameObject.FindGameObjectsWithTag( "Enemy" ).Single();
		Near( new Vector3( 30, 0, 5 ), enemy.transform.position );
		Assert.Equal( 3.0f, enemy.GetComponent<EnemyScript>().m_Speed );
		Assert.InRange( info.m_SpawnTime, 2.5f, 3.5f );

		// Without a won round the fail check broadcasts once; a roundend carrying true suppresses
		// it.
		Assert.Equal( 1, FailsAfterTheLastEnemy( false ) );
		Assert.Equal( 0, FailsAfterTheLastEnemy( true ) );
	}

	/// <summary>How often "zilla killed" is heard once spawning is done and the last enemy gone, a Building standing.</summary>
	int FailsAfterTheLastEnemy( bool won ) {
		// Engine.Clear gives a fresh scene, but earlier broadcasts stay heard, so the count is
		// taken first.
		Engine.Clear();
		int before = Heard( "zilla killed" ).Length;
		Make( "Building" );
		GameObject prefab = Make( "Enemy" );
		prefab.SetActive( false );
		GameObject spawner = Make();
		spawner.AddComponent<MeshRenderer>();
		EnemySpawnerScript spawning = spawner.AddComponent<EnemySpawnerScript>();
		spawning.m_SpawnList = new[] { new EnemySpawnerScript.SpawnInfo { m_Enabled = true, m_SpawnPrefab = prefab.transform } };
		spawning.m_TriggerFail = true;
		spawning.m_FailCheckTimer = 1.0f;
		// The first frames spawn one enemy, which is then destroyed so that none is left while a
		// Building still stands.
		Run( 0.1f );
		Object.Destroy( GameObject.FindWithTag( "Enemy" ) );
		if( won ) {
			Messenger<bool>.Broadcast( "roundend", true );
		}
		// Nothing is heard within 1.5 s of a 1.0 fail-check timer; the following second decides
		// the result.
		Run( 1.5f );
		Assert.Equal( before, Heard( "zilla killed" ).Length );
		Run( 1.0f );
		return Heard( "zilla killed" ).Length - before;
	}
}
