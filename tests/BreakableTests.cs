/*
 * Runs breakable objects through damage, collisions, explosions, death, toppling and burning, and
 * checks the popups, scores, sounds and saved stats that follow. Each test builds its breakables
 * with the Breakable helper, advances frames with Run and injects collisions with Hit. Popups and
 * Health read the results back. Stats are read before the action and compared by difference.
 * Broadcasts heard before an Engine.Clear stay in the heard list, which is why later checks skip
 * or count past them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BreakableTests : LevelTest {
	/// <summary>
	/// Each channel byte is divided by 255, and alpha takes the constructor's default of 1; the
	/// popup colour must match this exactly under struct equality.
	/// </summary>
	static readonly Color PaleYellow = new Color( 0xFE / 255.0f, 0xFE / 255.0f, 0x80 / 255.0f );

	/// <summary>A breakable as a level has it; with popups, also the camera they follow.</summary>
	static BreakableScript Breakable( string tag, float health, bool popups = true, Vector3 position = default ) {
		GameObject go = Make( tag, position );
		go.AddComponent<Rigidbody>();
		go.AddComponent<Collider>();
		// This sets the starting health that the assertions count down from, for example 100 minus
		// 7.9 in the explosion test.
		go.AddComponent<HealthScript>().m_HealthMax = health;
		BreakableScript breakable = go.AddComponent<BreakableScript>();
		if( popups ) {
			Make( "MainCamera", new Vector3( 0, 0, -20 ) ).AddComponent<Camera>();
			GameObject points = Make( "Points" );
			points.AddComponent<GUIText>();
			points.AddComponent<PointsScript>();
			points.AddComponent<GUITextToWorldScript>();
			points.AddComponent<GUITextAltFontScript>();
			points.AddComponent<TextColorScript>();
			// Left inactive, so it serves only as the template that each popup is copied from.
			points.SetActive( false );
			breakable.m_PointsPrefab = points.transform;
		}
		return breakable;
	}

	/// <summary>
	/// Popup copies share the Points tag with the template, and only those with non-empty text
	/// count; the ordered assertions rely on the order FindGameObjectsWithTag returns.
	/// </summary>
	static GUIText[] Popups() {
		return GameObject.FindGameObjectsWithTag( "Points" ).Select( p => p.guiText ).Where( t => t.text != "" ).ToArray();
	}

	static float Health( Component c ) { return c.GetComponent<HealthScript>().GetHealth(); }

	[Fact]
	public void DamageStageFiresOnceSwapsAndEndsItsEffect() {
		BreakableScript building = Breakable( "Building", 100, false, new Vector3( 3, 0, 0 ) );
		MeshRenderer whole = Make( "Untagged", Vector3.zero, building.transform ).AddComponent<MeshRenderer>();
		GameObject swap = Make( "Untagged", Vector3.zero, building.transform );
		MeshRenderer broken = swap.AddComponent<MeshRenderer>();
		GameObject smoke = Make();
		smoke.SetActive( false );
		Material cracked = new Material();
		BreakableScript.StaticDamageInfo stage = new BreakableScript.StaticDamageInfo { m_Enabled = true, m_HealthStart = 50, m_HealthEnd = 20,
			m_SwapMaterial = cracked, m_SwapMesh = swap, m_SpawnPrefab = smoke.transform, m_SpawnOffset = new Vector3( 0, 2, 0 ), m_Parent = true };
		building.m_StaticDamageList = new[] { stage };
		// Five frames pass with health still at 100, above the stage's start of 50, so nothing has
		// been spawned yet.
		Run( 0.1f );
		Assert.Null( stage.m_SpawnRef );

		// 50 damage takes health from 100 to exactly the stage's start of 50, so the stage fires.
		// The whole renderer gets the cracked material and is hidden, the swap mesh shows, and the
		// smoke copy sits at the building's (3, 0, 0) plus the offset (0, 2, 0), giving (3, 2, 0),
		// parented because m_Parent is set.
		building.SendMessage( "OnTakeDamage", 50.0f );
		Run( 0.1f );
		Assert.Same( cracked, whole.material );
		Assert.False( whole.enabled );
		Assert.True( broken.enabled );
		Transform effect = stage.m_SpawnRef;
		Assert.Same( building.transform, effect.parent );
		Near( new Vector3( 3, 2, 0 ), effect.position );
		Assert.Equal( 2, Heard( "breaksound" ).Length );

		// 35 more damage leaves 15, below the stage's end of 20, so the spawned effect is expected
		// to be gone. No further breaksound shows that the stage does not fire again.
		building.SendMessage( "OnTakeDamage", 35.0f );
		Run( 0.1f );
		Assert.False( effect );
		Assert.Equal( 2, Heard( "breaksound" ).Length );
	}

	[Fact]
	public void LaunchableHitScoresItsComboAndAWeakPointItsMaxHealth() {
		BreakableScript building = Breakable( "Building", 100 );
		GameObject fireball = Make( "Launchable" );
		fireball.AddComponent<LaunchableScript>();
		Run( 0.2f );
		int before = Stat( "FireBallDamageValue" );

		// Two hits at relative speed 12.6 with no frame between them. The first popup reads +120
		// and the second +60 x 2; each hit broadcasts a score of 120, and the fireball stat grows
		// by 24 over both.
		Hit( building.gameObject, fireball, new Vector3( 0, 0, 12.6f ), Vector3.zero );
		Hit( building.gameObject, fireball, new Vector3( 0, 0, 12.6f ), Vector3.zero );
		// The popup colour is checked only after one frame has run.
		Run( 0.02f );
		Assert.Equal( new[] { "+120", "+60 x 2" }, Popups().Select( p => p.text ) );
		Assert.Equal( PaleYellow, Popups()[0].material.color );
		Assert.Equal( new object[] { 120, 120 }, Heard( "score" ) );
		Assert.Equal( before + 24, Stat( "FireBallDamageValue" ) );

		// A weak-point stage opens the weak zone: a hit inside it scores max health × 10.
		Engine.Clear();
		building = Breakable( "Building", 100 );
		// The weak zone spans x from -1 to 1 and y from 0 to 2. A hit at (0, 1, 0) lies inside and
		// scores 1000; one at (0, 3, 0) lies above it and scores the plain 120.
		building.m_WeakZoneTopLeft = new Vector2( -1, 2 );
		building.m_WeakZoneBottomRight = new Vector2( 1, 0 );
		building.m_StaticDamageList = new[] { new BreakableScript.StaticDamageInfo {
			m_Enabled = true, m_HealthStart = 100, m_SwapMaterial = new Material(), m_WeakPointMaterial = true } };
		Run( 0.2f );
		Hit( building.gameObject, fireball, new Vector3( 0, 0, 12.6f ), new Vector3( 0, 1, 0 ) );
		Hit( building.gameObject, fireball, new Vector3( 0, 0, 12.6f ), new Vector3( 0, 3, 0 ) );
		Assert.Equal( new object[] { 1000, 120 }, Heard( "score" ).Skip( 2 ) );
	}

	[Fact]
	public void BuildingsCrashingAddIntoOnePopupAndABoulderScores250() {
		BreakableScript building = Breakable( "Building", 100 );
		GameObject other = Make( "Building", new Vector3( 2, 0, 0 ) );
		GameObject boulder = Make( "Boulder" );
		Run( 0.2f );
		int before = Stat( "CollDamageValue" );

		// Two building-on-building hits one frame apart at speed 5 merge into a single +100 popup
		// and add 10 to the collision stat.
		Hit( building.gameObject, other, new Vector3( 5, 0, 0 ), Vector3.zero );
		Run( 0.02f );
		Hit( building.gameObject, other, new Vector3( 5, 0, 0 ), Vector3.zero );
		Assert.Equal( new[] { "+100" }, Popups().Select( p => p.text ) );
		Assert.Equal( before + 10, Stat( "CollDamageValue" ) );

		// A boulder hit, even at speed 1, makes its own +250 popup; the stat rises by 250 on top
		// of the earlier 10, giving 260.
		Hit( building.gameObject, boulder, new Vector3( 1, 0, 0 ), Vector3.zero );
		Assert.Equal( new[] { "+100", "+250" }, Popups().Select( p => p.text ) );
		Assert.Equal( before + 260, Stat( "CollDamageValue" ) );

		// The 3D text variant of the popup adds up the same way.
		GameObject textMesh = Make( "Points" );
		textMesh.AddComponent<TextMesh>();
		textMesh.AddComponent<MeshRenderer>();
		textMesh.AddComponent<PointsScript>();
		textMesh.SetActive( false );
		// There is no GUIText template here; the TextMesh template is set directly, and two hits
		// with no frame between them still show one +100.
		building = Breakable( "Building", 100, false );
		building.m_PointsPrefab = textMesh.transform;
		Run( 0.2f );
		Hit( building.gameObject, other, new Vector3( 5, 0, 0 ), Vector3.zero );
		Hit( building.gameObject, other, new Vector3( 5, 0, 0 ), Vector3.zero );
		Assert.Equal( "+100", GameObject.FindGameObjectsWithTag( "Points" ).Single( p => p.GetComponent<TextMesh>() ).GetComponent<TextMesh>().text );
	}

	[Fact]
	public void ExplosionDamagesBreakablesWithinItsRadiusWithARedPopup() {
		// near at x = 2 lies inside the 3.0 splash radius around the projectile at the origin; far
		// at x = 10 does not.
		BreakableScript near = Breakable( "Building", 100, true, new Vector3( 2, 0, 0 ) );
		BreakableScript far = Breakable( "Building", 100, false, new Vector3( 10, 0, 0 ) );
		Projectile projectile = Make().AddComponent<Projectile>();
		projectile.m_SplashDamageRadius = 3.0f;
		projectile.m_Damage = 7.9f;
		Run( 0.2f );
		int before = Stat( "ExplosiveDamageValue" );

		// The collision is with far, yet only near loses health: 100 - 7.9 = 92.1, while far stays
		// at 100. The popup reads +70 and the explosive stat rises by 7.
		Hit( projectile.gameObject, far.gameObject, Vector3.zero, Vector3.zero );
		Assert.Equal( 92.1f, Health( near ), 3 );
		Assert.Equal( 100.0f, Health( far ) );
		Assert.Equal( "+70", Popups().Single().text );
		Run( 0.02f );
		Assert.Equal( Color.red, Popups().Single().material.color );
		Assert.Equal( before + 7, Stat( "ExplosiveDamageValue" ) );
	}

	[Fact]
	public void DeathHidesAndCountsTheObjectThenRemovesItKeepingItsChildren() {
		BreakableScript building = Breakable( "Building", 10, false );
		building.GetComponent<HealthScript>().m_DestroyTime = 1.0f;
		building.rigidbody.velocity = new Vector3( 0, -0.5f, 0 );
		building.gameObject.AddComponent<MeshRenderer>();
		GameObject child = Make( "Untagged", Vector3.zero, building.transform );
		child.AddComponent<MeshRenderer>();
		BreakableScript enemy = Breakable( "Enemy", 10, false );
		Run( 0.1f );
		int buildings = Stat( "RoundBuildingsDestroyed" ), enemies = Stat( "RoundEnemiesDestroyed" );

		// 15 damage on 10 health leaves 0, not -5. The dead building becomes a kinematic trigger
		// at rest, with its own renderer and its child's hidden, and plays breaksound; the Enemy
		// plays fireballimpactsound. Each adds one to its round stat.
		building.SendMessage( "OnTakeDamage", 15.0f );
		enemy.SendMessage( "OnTakeDamage", 15.0f );
		Assert.Equal( 0.0f, Health( building ) );
		Assert.True( building.collider.isTrigger );
		Assert.True( building.rigidbody.isKinematic );
		Near( Vector3.zero, building.rigidbody.velocity );
		Assert.False( building.renderer.enabled );
		Assert.False( child.GetComponent<MeshRenderer>().enabled );
		Assert.Equal( new object[] { building.gameObject }, Heard( "breaksound" ) );
		Assert.Equal( new object[] { enemy.gameObject }, Heard( "fireballimpactsound" ) );
		Assert.Equal( buildings + 1, Stat( "RoundBuildingsDestroyed" ) );
		Assert.Equal( enemies + 1, Stat( "RoundEnemiesDestroyed" ) );

		// Damage after death plays no second breaksound.
		building.SendMessage( "OnTakeDamage", 15.0f );
		Assert.Single( Heard( "breaksound" ) );
		// The damage came right after the 0.1 s warm-up. With m_DestroyTime 1.0 the building still
		// stands 0.9 s later and is gone by 1.1 s, while its child survives with no parent.
		Run( 0.9f );
		Assert.True( building );
		Run( 0.2f );
		Assert.False( building );
		Assert.True( child );
		Assert.Null( child.transform.parent );
	}

	[Fact]
	public void ToppleDamagesOnlyASettledTiltedBreakable() {
		BreakableScript tilted = Breakable( "Building", 100, false );
		// A right vector of (0.5, 0.866, 0) points about 60 degrees up from the horizontal, so the
		// building is tilted; the upright one keeps the default orientation.
		tilted.transform.right = new Vector3( 0.5f, 0.866f, 0 );
		BreakableScript upright = Breakable( "Building", 100, false );
		GameObject ground = Make( "Ground" );
		Run( 0.1f );

		// Staying in contact with Ground costs the tilted building 25 health, from 100 to 75, and
		// costs the upright one nothing.
		Hit( tilted.gameObject, ground, Vector3.zero, Vector3.zero, "OnCollisionStay" );
		Hit( upright.gameObject, ground, Vector3.zero, Vector3.zero, "OnCollisionStay" );
		Assert.Equal( 75.0f, Health( tilted ) );
		Assert.Equal( 100.0f, Health( upright ) );
	}

	[Fact]
	public void BurnOnAChildDamagesItsParentEveryBurnTime() {
		BreakableScript building = Breakable( "Building", 100, false );
		BurnDamageScript burn = Make( "Untagged", Vector3.zero, building.transform ).AddComponent<BurnDamageScript>();
		burn.m_BurnTime = 1.0f;
		burn.m_BurnDamage = 2.0f;
		// With a 1 s burn time and 2 damage, one burn has landed by 0.5 s (98) and a second by 1.1
		// s (96), so the first burn does not wait a full burn time.
		Run( 0.5f );
		Assert.Equal( 98.0f, Health( building ) );
		Run( 0.6f );
		Assert.Equal( 96.0f, Health( building ) );
	}
}
