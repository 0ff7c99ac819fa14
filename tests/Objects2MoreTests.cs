/*
 * Tests lava, platforms, portals, flying and the shadow Bob. Some tests run inside a played level
 * through with, and others are built alone with Engine.Build. Platform tests move between the
 * points given to platform and compare currentPoint and x to three decimals. They also expect a
 * level-end event to destroy the platform component. Portal, flight and shadow tests follow Bob's
 * animation names over time with runUntil.
 */
using System;
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;
using static Objects2bScene;
using L = LevelScene;

// Lava, platforms, portals, flight and the shadow Bob (issue 12).
public class Objects2MoreTests : GameTest
{
	// Plays level 1-2 with the object (built by make_in under level_container) placed at x 5.
	static T with<T> (Func<Transform, T> make_in) where T : Component {
		T obj = null;
		L.play (1, 2, c => {
			soundObjects ();
			obj = make_in (c);
			obj.transform.position = new Vector3 (5f, 0f, 0f);
		});
		return obj;
	}

	/// <summary>
	/// Reads the first SkeletonAnimation found on the component or its children; if none is found,
	/// the call throws.
	/// </summary>
	static string anim (Component c_in) {
		return c_in.GetComponentInChildren<SkeletonAnimation> ().AnimationName;
	}

	[Fact]
	public void hamsterDropsLavaUntilABlobBurnsBob () {
		var hamster = with (c => {
			var h = item<LevelHamsterWithLava> ("hamster", c);
			// With lava every 3 s and the hamster placed 1.95 above Bob, the test allows 4 s for a
			// blob to burn him.
			h.lavaInterval = 3f;
			spine ("graphics", h.transform);
			child ("lava_point", h.transform);
			return h;
		});
		hamster.transform.position = L.bob.transform.position + new Vector3 (0f, 1.95f, 0f);
		runUntil (() => L.bob.isFailed, 4f);
		var lava = UnityEngine.Object.FindObjectOfType<LevelLavaObject> ();
		Assert.Equal ("burns", L.bob.bob.AnimationName);
		Assert.Equal ("scatters", anim (lava));
		Assert.Equal ("with_vat_killbob", anim (hamster));
		// After 3.1 more seconds, every lava object is expected to be gone.
		Engine.Run (3.1f);
		Assert.Empty (UnityEngine.Object.FindObjectsOfType<LevelLavaObject> ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void movablePlatformStepsTogglesAndGoesAtLevelEnd () {
		LevelMovablePlatform p = null;
		// The events are toggle, an empty name and step, and the points are x 0, 2 and 4.
		Engine.Build (() => p = platform<LevelMovablePlatform> ("lift", new[] { "toggle", "", "step" }, new[] { "begins", "ends" }, 0f, 2f, 4f));
		frames ();
		var begins = listen ("begins");
		var ends = listen ("ends");
		// step goes one point ahead to x 2. The first toggle goes back to 0, and the second runs
		// to the far point 4, index 2. That makes three begins and three ends.
		post ("step");
		runUntil (() => ends.Count == 1, 2f);
		Assert.Equal (2f, p.transform.position.x, 3);
		post ("toggle");
		runUntil (() => ends.Count == 2, 2f);
		Assert.Equal (0f, p.transform.position.x, 3);
		post ("toggle");
		runUntil (() => ends.Count == 3, 3f);
		Assert.Equal (4f, p.transform.position.x, 3);
		Assert.Equal (2, p.currentPoint);
		Assert.Equal (3, begins.Count);
		// levelFailed must destroy the platform component while the lift_group object and its
		// graphics child remain.
		post ("levelFailed");
		frames ();
		Assert.True (p == null);
		Assert.NotNull (GameObject.Find ("lift_group").transform.FindChild ("graphics"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void stonePlatformMovesOnATapAndBackOnTheNext () {
		LevelStonePlatform p = null;
		Engine.Build (() => {
			soundObjects ();
			// The stone has two points, x 0 and 3, and each tap moves it to the other one.
			p = platform<LevelStonePlatform> ("stone", null, null, 0f, 3f);
		});
		frames ();
		var zone = p.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		zone.SimulateDown ();
		runUntil (() => p.currentPoint == 1, 2f);
		Assert.Equal (3f, p.transform.position.x, 3);
		zone.SimulateDown ();
		runUntil (() => p.currentPoint == 0, 2f);
		Assert.Equal (0f, p.transform.position.x, 3);
		// Each move plays a start sound and a stop sound, so two moves give four sounds in this
		// order.
		Assert.Equal (new[] { "Stone_Moving", "Stop_Stone_Moving", "Stone_Moving", "Stop_Stone_Moving" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void flowerPlatformMovesOnATapAndLetsGoOfItsZoneAtLevelEnd () {
		LevelFlowerPlatform p = null;
		Engine.Build (() => {
			soundObjects ();
			p = platform<LevelFlowerPlatform> ("flower", new string[0], null, 0f, 3f);
		});
		frames ();
		var zone = p.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		zone.SimulateDown ();
		Engine.Run (0.3f);
		// After 0.3 s the flower is only part way between 0 and 3. level_completed must then
		// destroy it mid-move.
		Assert.InRange (p.transform.position.x, 0.1f, 2.9f);
		post ("level_completed");
		frames ();
		Assert.True (p == null);
		// A tap after level_completed must play no second moving sound.
		zone.SimulateDown ();
		frames ();
		Assert.Equal (new[] { "Flower_Moving" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void ladybugPatrolsTurningAtEachEndAfterAPause () {
		LevelLadybug bug = null;
		Engine.Build (() => bug = platform<LevelLadybug> ("ladybug", null, null, 0f, 2f));
		frames ();
		runUntil (() => bug.currentPoint == 1, 2f);
		// flipX must be set on reaching point 1. The bug must still be at x 2 after 0.9 s, a pause
		// before it turns back.
		Assert.True (bug.graphix.skeleton.flipX);
		Engine.Run (0.9f);
		Assert.Equal (2f, bug.transform.position.x, 3);
		runUntil (() => bug.currentPoint == 0, 2f);
		Assert.Equal (0f, bug.transform.position.x, 3);
		Assert.False (bug.graphix.skeleton.flipX);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void handlePlatformIsDrivenTowardThePointerUntilItsStopOrTheRelease () {
		LevelHandlePlatform h = null;
		Engine.Build (() => {
			h = item<LevelHandlePlatform> ("handle");
			h.gameObject.AddComponent<Rigidbody2D> ();
			zone (h.transform);
			touchZone (h.transform);
			body ("handle_trigger", new Vector3 (3f, 0f, 0f), "stop");
		});
		frames ();
		// The button is pressed before the touch begins, so the handle sees it held. The handle
		// trigger body at x 3 is tagged stop.
		Input.PressMouse (0);
		pointAt (0f, 0f);
		h.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ().SimulateDown ();
		pointAt (2f, 0f);
		frames ();
		Assert.True (h.rigidbody2D.isKinematic);
		// With the pointer ahead at x 2, the kinematic handle is expected to be driven toward it
		// at 5 units per second.
		Assert.Equal (new Vector2 (5f, 0f), h.rigidbody2D.velocity);
		pointAt (4f, 0f);
		// The pointer is ahead at x 4, but once the handle is moved into the stop body its
		// velocity must be zero.
		moveTo (h, 2.5f, 0f);
		Assert.Equal (Vector2.zero, h.rigidbody2D.velocity);
		pointAt (0f, 0f);
		frames ();
		// Pointing back to 0 must drive it at -5, so the stop blocks only travel toward the stop.
		Assert.Equal (new Vector2 (-5f, 0f), h.rigidbody2D.velocity);
		Input.ReleaseMouse (0);
		// Releasing the button must zero the velocity within two frames.
		frames (2);
		Assert.Equal (Vector2.zero, h.rigidbody2D.velocity);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void springPushesTheBobRestingOnIt () {
		var spring = with (c => {
			var s = item<LevelImpulsePlatform> ("spring", c, new[] { "spring" });
			s.impulseX = 2f;
			s.impulseY = 6f;
			zone (s.transform);
			spine ("graphics", s.transform);
			return s;
		});
		var graphics = spring.GetComponentInChildren<SkeletonAnimation> ();
		// The spring's animation is frozen at timeScale 0 until the spring event, which sets it to
		// 1.
		Assert.Equal (0f, graphics.timeScale);
		L.moveBob (5f);
		var before = L.bob.rigidbody2D.velocity;
		post ("spring");
		// The velocity change, not the total, must equal the impulse of 2 by 6.
		Assert.Equal (new Vector2 (2f, 6f), L.bob.rigidbody2D.velocity - before);
		Assert.Equal (1f, graphics.timeScale);
		Assert.Equal (new[] { "Spring_Activate" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void magicPortalTakesBobInAndLetsHimOutOfItsPair () {
		with (c => {
			var pair = Scenes.add ("portals", c).transform;
			// with moves the returned first portal to x 5, while the second stays at x -4 in the
			// unmoved parent.
			portal<LevelMagicPortal> (pair, "second", -4f);
			return portal<LevelMagicPortal> (pair, "first", 0f);
		});
		L.moveBob (4.7f);
		// Bob at 4.7 is inside the portal and must be blocked and kinematic at once. He is then
		// pulled to x 5, comes out at -4, and is freed when go plays.
		Assert.True (L.bob.isBlocked && L.bob.rigidbody2D.isKinematic);
		runUntil (() => L.bob.bob.AnimationName == "enters_the_portal", 1f);
		Assert.Equal (5f, L.bob.transform.position.x, 3);
		runUntil (() => L.bob.bob.AnimationName == "emerges_from_the_portal", 2f);
		Assert.Equal (-4f, L.bob.transform.position.x, 3);
		runUntil (() => L.bob.bob.AnimationName == "go", 2f);
		Assert.False (L.bob.isBlocked || L.bob.rigidbody2D.isKinematic);
		Assert.Equal (new[] { "Portal_Into", "Portal_From" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void yellowPortalSwitchCyclesItsExits () {
		var exits = new LevelSwitchYellowPortal[3];
		LevelSwitchYellowPortal entry = null;
		Engine.Build (() => {
			soundObjects ();
			var parent = Scenes.add ("yellow_portal").transform;
			// Only the entry reacts to switch. The exits sit at x 3 and 6.
			entry = portal<LevelSwitchYellowPortal> (parent, "first", 0f, new[] { "switch" });
			exits[1] = portal<LevelSwitchYellowPortal> (parent, "second", 3f);
			exits[2] = portal<LevelSwitchYellowPortal> (parent, "third", 6f);
		});
		frames ();
		// The third exit starts inactive. One switch connects the entry to it and plays disappears
		// on the second exit and appears on the third.
		Assert.False (exits[2].gameObject.activeSelf);
		post ("switch");
		Assert.Same (exits[2], entry.connectedPortal);
		Assert.Equal ("disappears", anim (exits[1]));
		Assert.Equal ("appears", anim (exits[2]));
		Engine.Run (1.1f);
		Assert.False (exits[1].gameObject.activeSelf);
		Assert.Equal ("on", anim (exits[2]));
		Assert.True (exits[2].transform.FindChild ("colliders").FindChild ("trigger").gameObject.activeSelf);
		// A second switch connects the entry back to the second exit and hides the third.
		post ("switch");
		Engine.Run (1.1f);
		Assert.Same (exits[1], entry.connectedPortal);
		Assert.True (exits[1].gameObject.activeSelf);
		Assert.False (exits[2].gameObject.activeSelf);
		Assert.Equal (new[] { "Switch_YellowPortal", "Switch_YellowPortal" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void flyingBobFliesToAFreeClickedPointWithAFlag () {
		LevelMagicFlyArea area = null;
		with (c => {
			area = item<LevelMagicFlyArea> ("fly_area", c, new string[0]);
			area.gameObject.AddComponent<BoxCollider> ();
			area.gameObject.AddComponent<UI_TouchClickZone> ();
			area.gameObject.AddComponent<tk2dUIItem> ();
			zone (area.transform, "area", 20f);
			// The crate's point at (2, 2) is not free, so tapping there must post nothing. A tap
			// at (7, 1) posts one click.
			body ("crate", new Vector3 (2f, 2f, 0f), "c", c);
			var fly = item<LevelMagicFly> ("magic_fly", c);
			zone (fly.transform);
			spine ("graphics", fly.transform);
			return fly;
		});
		var clicked = listen ("magicFlyClicked");
		var touch = area.GetComponent<tk2dUIItem> ();
		L.moveBob (5f);
		runUntil (() => L.bob.bob.AnimationName == "static_bobofly", 2f);
		pointAt (2f, 2f);
		touch.SimulateDown ();
		Assert.Empty (clicked);
		pointAt (7f, 1f);
		touch.SimulateDown ();
		Assert.Single (clicked);
		var flag = GameObject.Find ("Bobofly Flag(Clone)");
		// The flag is expected 0.1 below the tapped y. Bob must then fly to (7, 1.2) and turn
		// unflipped once the flag is destroyed.
		Assert.Equal (1f - 0.1f, flag.transform.position.y, 3);
		Assert.Equal ("turn_bobofly", L.bob.bob.AnimationName);
		runUntil (() => flag == null, 2f);
		Assert.Equal (new Vector2 (7f, 1.2f), (Vector2)L.bob.transform.position);
		runUntil (() => L.bob.bob.AnimationName == "static_bobofly", 2f);
		Assert.False (L.bob.bob.skeleton.flipX);
		Assert.Contains ("Bob_FlagBobobeeSet", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void shadowBobAppearsAndCopiesTurnAndFail () {
		// Bob waits beside the door: the shadow finds him by name only while he is active.
		var shadow = with (c => {
			L.template.GetComponent<LevelParams> ().toOpenDoor = false;
			var s = item<LevelBobShadow> ("bob_shadow", c);
			s.gameObject.AddComponent<Rigidbody2D> ();
			spine ("bob_skeleton_animation", s.transform);
			var states = child ("physics_states", s.transform).transform;
			child ("main", states, typeof(Rigidbody2D));
			child ("idle", states, typeof(Rigidbody2D));
			return s;
		});
		var main = shadow.transform.FindChild ("physics_states").FindChild ("main").rigidbody2D;
		runUntil (() => anim (shadow) == "go", 3f);
		frames ();
		// The shadow's main body is expected to spin at 150 times Bob's forceMode once go plays,
		// both before and after the reverse.
		Assert.Equal (150f * L.bob.forceMode, main.angularVelocity);
		post (L.REVERSE);
		Assert.Equal ("turn", anim (shadow));
		runUntil (() => anim (shadow) == "go", 3f);
		frames ();
		Assert.Equal (150f * L.bob.forceMode, main.angularVelocity);
		// The fall notification must make the shadow play disappears at once.
		post (L.FALL);
		Assert.Equal ("disappears", anim (shadow));
		Assert.Empty (Engine.Exceptions);
	}
}
