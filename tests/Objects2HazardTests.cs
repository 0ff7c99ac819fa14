/*
 * Tests hazards built alone with Engine.Build. Each test steps engine time and checks spine
 * animation names, posted events, sounds and whether collider children are active. Several tests
 * expect a collider child to be off when a hazard stops or breaks. These are the fire's trigger
 * outside its loop, the switched-off electricity half, the block gun's collider after the fireball
 * hits it, and the bridge's collider after it breaks.
 */
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;

public class Objects2HazardTests : GameTest
{
	[Fact]
	public void fireIntervalOnEventsRisesLoopsAndFades () {
		LevelFireInterval fire = null;
		Engine.Build (() => {
			soundObjects ();
			fire = item<LevelFireInterval> ("fire", null, new[] { "on", "off", "toggle" });
			// The fire starts off, so its graphics are disabled until the on event.
			fire.isOn = false;
			spine ("graphics", fire.transform).gameObject.AddComponent<MeshRenderer> ();
			zone (fire.transform);
		});
		frames ();
		var graphics = fire.GetComponentInChildren<SkeletonAnimation> ();
		var trigger = fire.transform.FindChild ("colliders").FindChild ("trigger").gameObject;
		Assert.False (graphics.enabled);
		post ("on");
		Assert.Equal ("appearance", graphics.AnimationName);
		// The trigger stays off during appearance and is expected on only once looped_fire runs.
		// toggle turns it off again with fade.
		Assert.False (trigger.activeSelf);
		Engine.Run (1.1f);
		Assert.Equal ("looped_fire", graphics.AnimationName);
		Assert.True (trigger.activeSelf);
		post ("toggle");
		Assert.Equal ("fade", graphics.AnimationName);
		Assert.False (trigger.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void electricitySwitchMovesTheCurrentToThePartner () {
		LevelSwitchElectricity[] pair = null;
		// Only the first half starts with a medium current, and switch must move it to the second
		// half.
		Engine.Build (() => pair = currentPair ("current_ medium_on", new[] { "switch" }, new[] { "switched", "is_on", "is_off" }));
		frames ();
		var events = new[] { listen ("switched"), listen ("is_on"), listen ("is_off") };
		var anims = System.Array.ConvertAll (pair, c => c.GetComponentInChildren<SkeletonAnimation> ());
		Assert.Equal ("current_ medium_off", anims[1].AnimationName);
		post ("switch");
		// The switch takes effect at once: the first half plays disconnected and the second plays
		// switched. After 1.1 s they settle to off and on.
		Assert.Equal (new[] { false, true }, System.Array.ConvertAll (pair, c => c.isOn));
		Assert.Equal ("current_ medium_disconnected", anims[0].AnimationName);
		Assert.Equal ("current_ medium_switched", anims[1].AnimationName);
		Engine.Run (1.1f);
		Assert.Equal ("current_ medium_off", anims[0].AnimationName);
		Assert.Equal ("current_ medium_on", anims[1].AnimationName);
		Assert.True (pair[1].transform.FindChild ("colliders").FindChild ("trigger").gameObject.activeSelf);
		Assert.False (pair[0].transform.FindChild ("colliders").FindChild ("trigger").gameObject.activeSelf);
		// For this single switch, switched and is_off are posted once each and is_on not at all.
		Assert.Equal (new[] { 1, 0, 1 }, System.Array.ConvertAll (events, e => e.Count));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fireballShowsItsShadowFallsAndBreaksTheBlockGun () {
		LevelFireballWithShadow ball = null;
		LevelBlockGun block = null;
		Engine.Build (() => {
			soundObjects ();
			var root = Scenes.add ("fireball").transform;
			Scenes.add<tk2dSprite> ("shadow", root);
			ball = item<LevelFireballWithShadow> ("ball", root, new[] { "drop" }, new[] { "ball_crashed" });
			ball.gameObject.AddComponent<Rigidbody2D> ().isKinematic = true;
			spine ("graphics", ball.transform);
			zone (ball.transform);
			Scenes.add ("physics", ball.transform.FindChild ("colliders"));
			Scenes.add ("fire_on_the_ground", ball.transform, typeof(ParticleSystem)).SetActive (false);
			// The ball starts 5 units above the block gun at the origin, and its shadow child
			// starts inactive.
			ball.transform.position = new Vector3 (0f, 5f, 0f);
			block = item<LevelBlockGun> ("block_gun", null, null, new[] { "gun_broken" });
			spine ("graphics", block.transform);
			Scenes.add ("block", Scenes.add ("colliders", block.transform).transform, typeof(BoxCollider2D));
		});
		frames ();
		var shadow = ball.transform.parent.FindChild ("shadow").gameObject;
		var crashed = listen ("ball_crashed");
		var broken = listen ("gun_broken");
		Assert.False (shadow.activeSelf);
		post ("drop");
		// After drop, the shadow must be shown within 1.5 s with an alpha between 0.7 and 1.
		Engine.Run (1.5f);
		Assert.True (shadow.activeSelf);
		Assert.InRange (shadow.GetComponent<tk2dSprite> ().color.a, 0.7f, 1f);
		// Once the ball turns dynamic, the test gives it a downward velocity of 10 so it reaches
		// the block gun. It is expected to turn kinematic again on impact.
		runUntil (() => !ball.rigidbody2D.isKinematic, 1f);
		ball.rigidbody2D.velocity = new Vector2 (0f, -10f);
		runUntil (() => ball.rigidbody2D.isKinematic, 1f);
		Assert.Equal ("burn_away", ball.GetComponentInChildren<SkeletonAnimation> ().AnimationName);
		Assert.Equal ("destroyed", block.GetComponentInChildren<SkeletonAnimation> ().AnimationName);
		Assert.False (block.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		// The whole fireball root and the block gun must be destroyed within 2 s, each having
		// posted its event once.
		runUntil (() => GameObject.Find ("fireball") == null && block == null, 2f);
		Assert.Single (crashed);
		Assert.Single (broken);
		Assert.Contains ("GunBlock_Crash", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void bridgeJoltsUnderBobAndBreaksWhenHeLeaves () {
		LevelBreakingBridge bridge = null;
		Engine.Build (() => bridge = Objects2Scene.bridge ());
		// The sensor starts at x 5, off the bridge, so the move to 0 is an entry and the move back
		// is a leave.
		var bob = sensor (new Vector3 (5f, 0f, 0f));
		frames ();
		var graphics = bridge.GetComponentInChildren<SkeletonAnimation> ();
		moveTo (bob.transform.parent, 0f, 0f);
		Assert.Equal ("jolting_bob_go", graphics.AnimationName);
		moveTo (bob.transform.parent, 5f, 0f);
		Assert.Equal ("breaks", graphics.AnimationName);
		Assert.False (bridge.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		runUntil (() => bridge == null, 2f);
		Assert.Empty (Engine.Exceptions);
	}
}
