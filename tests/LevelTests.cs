/*
 * Exercises the small level scripts one at a time: camera tracking, clouds, the end-of-level
 * camera lock, force volumes, helicopter bobbing, keep-upright torque, falling off the level and
 * round tracking. Body makes a bare Rigidbody with a set velocity. Some tests call Engine.Tick
 * directly to control the frame length; others use Run's 0.02 s frames.
 */
using UnityEngine;
using Xunit;

public class LevelTests : LevelTest {
	static Rigidbody Body( Vector3 velocity ) {
		Rigidbody body = Make().AddComponent<Rigidbody>();
		body.velocity = velocity;
		return body;
	}

	[Fact]
	public void CamTrackBroadcastsOnceWhenFastEnough() {
		// A body moving at 3 is heard on camtrack once over five frames, not every frame. The
		// locked one at rest sends nothing until it moves down at 3; then camtracklock comes once,
		// carrying its object.
		Body( new Vector3( 3, 0, 0 ) ).gameObject.AddComponent<CamTrackScript>();
		Rigidbody locked = Body( new Vector3( 0, 0, 0 ) );
		locked.gameObject.AddComponent<CamTrackScript>().m_LockMovement = true;
		Run( 0.1f );
		Assert.Single( Heard( "camtrack" ) );
		Assert.Empty( Heard( "camtracklock" ) );
		locked.velocity = new Vector3( 0, -3, 0 );
		Run( 0.1f );
		Assert.Equal( new object[] { locked.gameObject }, Heard( "camtracklock" ) );
		Assert.Single( Heard( "camtrack" ) );
	}

	[Fact]
	public void CloudMovesAndWrapsKeepingItsHeightAndDepth() {
		CloudScript cloud = Make( "Untagged", new Vector3( 595, 7, 3 ) ).AddComponent<CloudScript>();
		cloud.m_MoveRate = new Vector3( 10, 0, 0 );
		// Two half-second ticks at rate 10 move x from 595 to 605 with y and z unchanged; the
		// third tick wraps it to -595, keeping height 7 and depth 3.
		Engine.Tick( 0.5f );
		Engine.Tick( 0.5f );
		Near( new Vector3( 605, 7, 3 ), cloud.transform.position );
		Engine.Tick( 0.5f );
		Near( new Vector3( -595, 7, 3 ), cloud.transform.position );
	}

	[Fact]
	public void EndCameraLockTriggerIsHiddenAndStopsTracking() {
		GameObject trigger = Make();
		MeshRenderer mr = trigger.AddComponent<MeshRenderer>();
		trigger.AddComponent<EndCameraLockTriggerScript>();
		// After one frame the trigger's renderer is hidden; any collider entering it then
		// broadcasts camtracklock with a null object.
		Run( 0.02f );
		Assert.False( mr.enabled );
		trigger.SendMessage( "OnTriggerEnter", Make().AddComponent<Collider>() );
		Assert.Equal( new object[] { null }, Heard( "camtracklock" ) );
	}

	[Fact]
	public void ForceVolumePushesOnlyBodiesMovingAlongItsRight() {
		ForceVolumeScript volume = Make().AddComponent<ForceVolumeScript>();
		Rigidbody along = Body( new Vector3( 2, 0, 0 ) ), against = Body( new Vector3( -2, 0, 0 ) ), still = Body( Vector3.zero );
		// A zero-length tick runs the scripts once before any trigger message arrives.
		Engine.Tick( 0.0f );
		foreach( Rigidbody body in new[] { along, against, still } ) {
			// Only the body moving along +x is pushed, from 2 to 5; the one moving along -x and
			// the one at rest keep their velocities.
			volume.SendMessage( "OnTriggerStay", body.gameObject.AddComponent<Collider>() );
		}
		Near( new Vector3( 5, 0, 0 ), along.velocity );
		Near( new Vector3( -2, 0, 0 ), against.velocity );
		Near( Vector3.zero, still.velocity );

		// With a force engine spinning at 2 about z, the push on the same body is 6 instead of 3,
		// taking it from 5 to 11.
		volume.m_ForceEngineRef = Body( Vector3.zero ).gameObject;
		volume.m_ForceEngineRef.rigidbody.angularVelocity = new Vector3( 0, 0, 2 );
		volume.SendMessage( "OnTriggerStay", along.collider );
		Near( new Vector3( 11, 0, 0 ), along.velocity );
	}

	[Fact]
	public void HeliBobMovesOnlyAKinematicBody() {
		Rigidbody heli = Body( Vector3.zero ), falling = Body( Vector3.zero );
		heli.isKinematic = true;
		heli.gameObject.AddComponent<HeliBobScript>().m_BobY = 0.5f;
		falling.gameObject.AddComponent<HeliBobScript>().m_BobY = 0.5f;
		// One 0.5 s tick puts the kinematic body at 0.5 × sin(0.5), about 0.24, while the
		// non-kinematic body stays at 0.
		Engine.Tick( 0.5f );
		Assert.Equal( 0.5f * Mathf.Sin( 0.5f ), heli.position.y, 5 );
		Assert.Equal( 0.0f, falling.position.y );
	}

	[Fact]
	public void KeepUprightTurnsATiltedBodyBackWithoutPushingIt() {
		Rigidbody tilted = Body( new Vector3( 1, 0, 0 ) ), upright = Body( Vector3.zero );
		// This tilts the body about 60 degrees up. After one frame its spin about z is about
		// -0.346, turning it back, while its linear velocity stays (1, 0, 0); the upright body
		// gets no spin.
		tilted.transform.right = new Vector3( 0.5f, 0.866f, 0 );
		tilted.gameObject.AddComponent<KeepUprightScript>().m_UprightForce = 10.0f;
		upright.gameObject.AddComponent<KeepUprightScript>().m_UprightForce = 10.0f;
		Run( 0.02f );
		Assert.Equal( -0.346f, tilted.angularVelocity.z, 3 );
		Near( new Vector3( 1, 0, 0 ), tilted.velocity );
		Near( Vector3.zero, upright.angularVelocity );
	}

	[Fact]
	public void KillYRemovesAnObjectBelowMinus70AfterTwoSeconds() {
		// -80 is below -70 and -60 is not; the low object survives 1.9 s and is gone by 2.1 s.
		GameObject lost = Make( "Untagged", new Vector3( 0, -80, 0 ) ), kept = Make( "Untagged", new Vector3( 0, -60, 0 ) );
		lost.AddComponent<KillYScript>();
		kept.AddComponent<KillYScript>();
		Run( 1.9f );
		Assert.True( lost );
		Run( 0.2f );
		Assert.False( lost );
		Assert.True( kept );
	}

	[Fact]
	public void RoundIsWonWhenNoBuildingIsLeftUnlessTheMonsterWasKilledFirst() {
		GameObject building = Make( "Building" );
		Make().AddComponent<RoundTrackingPrefab>().m_RoundOverTime = 1.0f;
		Run( 0.02f );
		Assert.Single( Heard( "roundstart" ) );
		// With the only Building destroyed, roundend carrying true arrives between 0.92 and 1.12 s
		// later, matching m_RoundOverTime of 1.0.
		Object.Destroy( building );
		Run( 0.9f );
		Assert.Empty( Heard( "roundend" ) );
		Run( 0.2f );
		Assert.Equal( new object[] { true }, Heard( "roundend" ) );

		Engine.Clear();
		building = Make( "Building" );
		Make().AddComponent<RoundTrackingPrefab>().m_RoundOverTime = 1.0f;
		Run( 0.02f );
		// Killing the monster before the last building falls ends the round with false; the true
		// from the first half is still in the heard list.
		Messenger.Broadcast( "zilla killed" );
		Object.Destroy( building );
		Run( 1.2f );
		Assert.Equal( new object[] { true, false }, Heard( "roundend" ) );
	}
}
