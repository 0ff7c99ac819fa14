/*
 * Each test plays a small level with one object placed at x 5 and walks Bob into it, or posts one
 * of Bob's notifications directly. The assertions read Bob's animation, his failed, kinematic,
 * blocked and fly flags, the level events and the sounds. zoned gives an item a zone and a
 * graphics spine under the given parent, and with then positions it.
 */
using System;
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static LevelScene;

// Level objects that act on Bob, in the smallest level with Bob out of the entrance and free to walk.
public class Objects2BobTests : GameTest
{
	// Plays level 1-2 with the object (built by make_in under level_container) placed at x 5.
	static T with<T> (Func<Transform, T> make_in) where T : Component {
		T obj = null;
		play (1, 2, c => {
			Objects2Scene.soundObjects ();
			obj = make_in (c);
			obj.transform.position = new Vector3 (5f, 0f, 0f);
		});
		return obj;
	}

	/// <summary>
	/// Works with any LevelObject. The zone is created before the spine, and the object is returned
	/// unplaced, because with sets its position afterwards.
	/// </summary>
	static T zoned<T> (Transform c_in, string name_in) where T : LevelObject {
		var obj = Objects1Scene.item<T> (name_in, c_in);
		zone (obj.transform);
		spine ("graphics", obj.transform);
		return obj;
	}

	[Fact]
	public void fireAreaBurnsBobAndGoes () {
		var area = with (c => zoned<LevelFireArea> (c, "fire_area"));
		var failed = LevelScene.listen ("levelFailed");
		moveBob (5f);
		Assert.Equal ("burns", bob.bob.AnimationName);
		Assert.True (bob.isFailed && bob.rigidbody2D.isKinematic);
		Assert.Single (failed);
		// Unity's overloaded == reports a destroyed component as null even though the C# reference
		// is still set, so this checks that the area removed itself.
		Assert.True (area == null);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void liveCurrentShocksBob () {
		with (c => {
			var pair = Scenes.add ("current", c);
			foreach (var n in new[] { "first", "second" }) {
				// Both halves of the pair start with a live current, so Bob meets a live current
				// on reaching x 5.
				zoned<LevelSwitchElectricity> (pair.transform, n).GetComponentInChildren<SkeletonAnimation> ().AnimationName = "current_ low_on";
			}
			return pair.transform;
		});
		moveBob (5f);
		Assert.Equal ("electric_shock", bob.bob.AnimationName);
		Assert.True (bob.isFailed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void pressFlattensBobAndFailsTheLevel () {
		with (c => zoned<LevelPressTrigger> (Scenes.add ("Press", c).transform, "press_trigger"));
		moveBob (5f);
		Assert.Equal ("flattened", bob.bob.AnimationName);
		Assert.True (bob.rigidbody2D.isKinematic);
		// The press makes Bob kinematic at once, but the failure is expected only after about a
		// second.
		Assert.False (bob.isFailed);
		Engine.Run (1.1f);
		Assert.True (bob.isFailed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void sandSinksBobOnceAndWaterIsThenIgnored () {
		play (1, 2);
		var failed = LevelScene.listen ("levelFailed");
		// Sand and water are posted straight to Bob. Once he sinks in sand, water must change
		// nothing, and levelFailed must be counted once.
		NotificationCenter.getI.postNotification ("to_sand_bob");
		Assert.Equal ("sinks_in_sand", bob.bob.AnimationName);
		NotificationCenter.getI.postNotification ("to_water_bob");
		Assert.Equal ("sinks_in_sand", bob.bob.AnimationName);
		Assert.Single (failed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void waterDrownsBob () {
		play (1, 2);
		NotificationCenter.getI.postNotification ("to_water_bob");
		Assert.Equal ("sinks_in_water", bob.bob.AnimationName);
		Assert.True (bob.isFailed && bob.isBlocked);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fallEventDropsBobAndReloads () {
		play (1, 2);
		var reload = LevelScene.listen ("reload_level_request");
		NotificationCenter.getI.postNotification (FALL);
		Assert.Equal ("falls", bob.bob.AnimationName);
		Assert.True (bob.isFailed && bob.rigidbody2D.isKinematic);
		Engine.Run (4.1f);
		Assert.NotEmpty (reload);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void magicFlyTurnsBobIntoAFlyOnce () {
		var fly = with (c => zoned<LevelMagicFly> (c, "magic_fly"));
		moveBob (5f);
		Assert.True (bob.isFly);
		Assert.Equal ("bob_conversion_bobofly", bob.bob.AnimationName);
		Assert.Equal ("off", fly.GetComponentInChildren<SkeletonAnimation> ().AnimationName);
		Assert.Contains ("Bob_TransformToFly", sounds);
		// Walking back to 0 and onto the fly again must leave Bob a fly, since the fly has
		// switched off.
		moveBob (0f);
		moveBob (5f);
		Assert.True (bob.isFly);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void bubblePlatformPullsBobInAndAntiBubblesPopIt () {
		with (c => {
			Objects1Scene.item<LevelAntiBubblesArea> ("anti_bubbles", c);
			zone (c.FindChild ("anti_bubbles"));
			// The anti-bubbles area sits at (0, 3), away from the bubble at x 5, so it only pops
			// the bubble once Bob is moved there.
			c.FindChild ("anti_bubbles").position = new Vector3 (0f, 3f, 0f);
			return zoned<LevelBubblePlatform> (c, "bubble");
		});
		// The fast button must set forceMode to 2 before Bob walks into the bubble.
		click (fastButton);
		Assert.Equal (2, bob.forceMode);
		moveBob (4.5f);
		Assert.True (bob.rigidbody2D.isKinematic);
		runUntil (() => bob.isInBubble, 1f);
		// Bob enters the bubble from x 4.5 and must be pulled to exactly x 5, the bubble's x.
		Assert.Equal (5f, bob.transform.position.x);
		Assert.Equal ("in_bubble_start", bob.bob.AnimationName);
		Assert.True (bob.bob.skeleton.FlipX);
		// Placing Bob inside the anti-bubbles area must pop the bubble within a single 0.02 s
		// frame.
		bob.transform.position = new Vector3 (0f, 3f, 0f);
		Engine.Frame (0.02f);
		Assert.False (bob.isInBubble);
		Assert.Equal ("in_bubble_finish", bob.bob.AnimationName);
		Assert.Empty (Engine.Exceptions);
	}
}
