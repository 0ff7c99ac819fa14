/*
 * Tests for level objects that move toward Bob or release something that does (ghosts, wasps, a
 * hive, bumblebees, an ice cube), each built inside a small loaded level. `level` loads the level,
 * hands its container to a builder callback, lets 0.6 s pass, walks Bob to x -1.5 and then opens
 * the `failed` listener, so it must run before any check that reads `failed`. The tests post
 * notifications, click touch zones and advance time, then check animation names, positions and
 * posted events. `bitten` is the shared ending for objects that block Bob and fail the level
 * shortly after.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using L = LevelScene;
using O = Objects1Scene;
using static Objects1Scene;

public class Objects1ChaserTests : GameTest
{
	/// <summary>
	/// Filled by `level` only after Bob has walked, so it holds just the `levelFailed` posts that
	/// follow; `bitten` and the tests count on it being empty until an object reaches Bob.
	/// </summary>
	List<UnityEngine.Object> failed;

	// Loads the smallest level with the objects build_in adds; Bob starts beside the enter door (no door opening,
	// so he is there when the objects start) and walks to x -1.5.
	void level (Action<Transform> build_in) {
		// The callback receives the level container; the objects the builder adds there exist
		// before the first frame of play.
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().toOpenDoor = false;
			// Gives Bob nine freshly made skeleton assets so every slot of `unicalAnimsSources`
			// holds an object.
			L.bob.unicalAnimsSources = new SkeletonDataAsset[9];
			for (var i = 0; i < 9; i++) {
				L.bob.unicalAnimsSources[i] = new SkeletonDataAsset ();
			}
			build_in (c);
		});
		// Bob is already beside the door, so 0.6 s is enough before he walks; the enemy tests wait
		// 2.1 s because their door opens.
		Engine.Run (0.6f);
		L.moveBob (-1.5f);
		failed = L.listen ("levelFailed");
	}

	/// <summary>
	/// Sets the world position with z forced to 0 and returns the same component, so it can wrap a
	/// creation call in one expression; a later z set by the object itself overrides it.
	/// </summary>
	static T at<T> (T c_in, float x_in, float y_in) where T : Component {
		c_in.transform.position = new Vector3 (x_in, y_in, 0f);
		return c_in;
	}

	static LevelGhost ghost (Transform level_in, string name_in, float x_in) {
		// The ghost owns `ghosts_come` and sends `ghost_showed` and `ghost_killed`; it starts at
		// height 2, above Bob, unless a test moves it.
		var g = at (O.item<LevelGhost> (name_in, level_in, new[] { "ghosts_come" }, new[] { "ghost_showed", "ghost_killed" }), x_in, 2f);
		g.isReversed = true;
		// `isReversed` true makes a ghost to the right of Bob turn before chasing; the chase test
		// checks that the turn clears it.
		g.delayForLevelFail = 1.5f;
		O.spine ("graphics", g.transform);
		O.touchZone (g.transform);
		return g;
	}

	static LevelWasp wasp (Transform parent_in) {
		// The name `wasp(Clone)` is what the hive test filters on when it looks for wasps the hive
		// released.
		var w = O.item<LevelWasp> ("wasp(Clone)", parent_in, new[] { "wasp_out" });
		O.spine ("graphics", w.transform);
		return w;
	}

	// Bob is bitten (blocked) and the level fails half a second later.
	void bitten () {
		// Preconditions: Bob is already blocked and nothing has failed; 0.6 s later exactly one
		// `levelFailed` must have arrived and nothing must have thrown.
		Assert.True (L.bob.isBlocked);
		Assert.Empty (failed);
		Engine.Run (0.6f);
		Assert.Empty (Engine.Exceptions);
		Assert.Single (failed);
	}

	[Fact]
	public void levelGhostAppearsOnItsEventAndEatsBobUnlessTapped () {
		LevelGhost eater = null, tapped = null;
		level (c => {
			// The ghost clock needs only its graphics child; it switches to `cast_off` when
			// `ghosts_come` is posted.
			O.spine ("graphics", O.child ("Ghost Clock(Clone)", c).transform);
			eater = ghost (c, "ghost", -4f);
			tapped = ghost (c, "ghost_2", -7f);
		});
		var showed = L.listen ("ghost_showed");
		var killed = L.listen ("ghost_killed");
		// The ghost's graphics stay inactive until its event arrives.
		Assert.False (eater.transform.FindChild ("graphics").gameObject.activeSelf);
		NotificationCenter.getI.postNotification ("ghosts_come");
		Assert.Equal ("appears", anim (eater));
		Assert.Equal (-2.5f, eater.transform.position.z);
		Assert.Equal ("cast_off", anim (L.container.FindChild ("Ghost Clock(Clone)")));
		// 1.05 s after the event both ghosts have posted `ghost_showed`, so the count is 2, one
		// for each ghost.
		Engine.Run (1.05f);
		Assert.Equal (2, showed.Count);
		Assert.Equal ("flies", anim (eater));

		// Tapping the second ghost kills it at once: one `ghost_killed`, `disappears`, and the
		// ghost achievement counter goes to "1".
		L.click (tapped.transform.FindChild ("touch_zone"));
		Assert.Single (killed);
		Assert.Equal ("disappears", anim (tapped));
		Assert.Equal ("1", AchievementsManager.instance.localAchievementCount ("Ghosts_30_Times"));
		// The eater starts at -4 and must reach Bob at -1.5 within 2 s; it then plays
		// `grabbed_bob`, hides Bob and sits at his exact x.
		runUntil (() => failed.Count > 0, 2f);
		Assert.Equal ("grabbed_bob", anim (eater));
		Assert.False (L.bob.gameObject.activeSelf);
		Assert.True (eater.transform.position.x == L.bob.transform.position.x);
		Engine.Run (1f);
		// Unity's overloaded `==` treats a destroyed object as null, so this checks destruction;
		// `Assert.Null` would see the still-live reference.
		Assert.True (tapped == null);
		Assert.Single (failed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelGhostWithBobBehindItTurnsAndChasesHimAtHisHeightUntilItReachesHim () {
		LevelGhost g = null;
		level (c => {
			O.spine ("graphics", O.child ("Ghost Clock(Clone)", c).transform);
			g = ghost (c, "ghost", 4f);
		});
		// The ghost is put at Bob's height and 5.5 units to his right, so he is behind it and it
		// has to turn first.
		at (g, 4f, L.bob.transform.position.y);
		NotificationCenter.getI.postNotification ("ghosts_come");
		Engine.Run (1.05f);
		Assert.Equal ("turn", anim (g));
		// After the turn it flies with `isReversed` cleared, and has not reached Bob yet; it must
		// get to him within a further 1.5 s.
		Engine.Run (2f);
		Assert.Equal ("flies", anim (g));
		Assert.False (g.isReversed);
		Assert.Empty (failed);
		runUntil (() => failed.Count > 0, 1.5f);
		Assert.True (g.transform.position.x == L.bob.transform.position.x);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelWaspLeavesItsGlassOnItsEventAndBitesBob () {
		LevelWasp w = null;
		level (c => {
			// `isInBank` keeps the wasp under its glass at x -4 until `wasp_out` is posted.
			w = at (wasp (c), -4f, 1f);
			w.isInBank = true;
		});
		Assert.Equal ("under_glass", anim (w));
		Engine.Run (0.5f);
		Assert.True (w.transform.position.x == -4f);
		// Level with Bob, it still flies the whole way to him.
		at (w, -4f, L.bob.transform.position.y);
		NotificationCenter.getI.postNotification ("wasp_out");
		Assert.False (L.bob.isBlocked);
		Assert.Equal ("fly", anim (w));
		Assert.Contains ("Bee_FlyingOutFromHive", O.sounds);
		Engine.Run (0.2f);
		// 0.2 s of flight from -4 lands between -3.2 and -2.9, that is 0.8 to 1.1 units, a speed
		// of about 4 to 5.5 units per second.
		Assert.InRange (w.transform.position.x, -3.2f, -2.9f);
		// The wasp destroys itself on reaching Bob and leaves him blocked for `bitten`.
		runUntil (() => w == null, 1f);
		bitten ();
	}

	[Fact]
	public void levelHiveReleasesAWaspPerPositionWhenBobTouchesIt () {
		LevelHive hive = null;
		level (c => {
			// The hive sits at (-5, 1) with a trigger zone of size 3, which Bob reaches when he
			// walks to -4.
			hive = at (O.item<LevelHive> ("hive", c), -5f, 1f);
			O.spine ("graphics", hive.transform);
			O.zone (hive.transform, "trigger", 3f);
			// One wasp is released for each child of `wasp_positions`, here two.
			var positions = O.child ("wasp_positions", hive.transform).transform;
			at (O.child ("1", positions).transform, -5.5f, 2f);
			at (O.child ("2", positions).transform, -4.5f, 2f);
		});
		L.moveBob (-4f);
		// Entering the trigger starts `fly_from_the_hive` at once and sets z to -16 for the hive
		// and -20 for Bob.
		Assert.Equal ("fly_from_the_hive", anim (hive));
		Assert.Equal (-16f, hive.transform.position.z);
		Assert.Equal (-20f, L.bob.transform.position.z);
		runUntil (() => anim (hive) == "statics", 1.1f);
		// Only objects named `wasp(Clone)` count, as released wasps.
		var wasps = Array.FindAll (UnityEngine.Object.FindObjectsOfType<LevelWasp> (), x => x.name == "wasp(Clone)");
		Assert.Equal (2, wasps.Length);
		Assert.Same (L.container, wasps[0].transform.parent);
		// The first wasp appears at position "1", (-5.5, 2), with z -21 so it is drawn one step in
		// front of Bob, and is parented to the level container, not the hive.
		Assert.True (wasps[0].transform.position == new Vector3 (-5.5f, 2f, -21f));
		runUntil (() => wasps[0] == null && wasps[1] == null, 1f);
		bitten ();
	}

	[Fact]
	public void levelBumblebeeAttacksBobOnContactAndBurnsOnFire () {
		LevelBumblebee bee = null, burnt = null;
		level (c => {
			// Two bees, at -3 and -6, named from the float (`bumblebee_-3`, `bumblebee_-6`), each
			// with a one-point path at its own position.
			foreach (var x in new[] { -3f, -6f }) {
				var root = at (O.child ("bumblebee_" + x, c).transform, x, 1f);
				at (O.child ("0", O.child ("path", root).transform).transform, x, 1f);
				var b = O.item<LevelBumblebee> ("bumblebee", root);
				b.speed = 1f;
				O.spine ("graphics", b.transform);
				O.zone (b.transform, "trigger", 1.5f);
				// The bee's colliders child gets a Rigidbody2D.
				b.transform.FindChild ("colliders").gameObject.AddComponent<Rigidbody2D> ();
				if (x == -3f) bee = b; else burnt = b;
			}
			// Only the bee at -3 enters like a cloud: `appearance_in_final`, then `fly` after 0.5
			// s.
			bee.isEnterLikeCloud = true;
		});
		Assert.Equal ("appearance_in_final", anim (bee));
		Engine.Run (0.5f);
		Assert.Equal ("fly", anim (bee));

		// At -2.5 Bob is inside the bee's trigger of size 1.5; the attack makes Bob's body
		// kinematic and marks him eaten after 0.35 s.
		L.moveBob (-2.5f);
		Assert.Equal ("attack", anim (bee));
		Assert.True (L.bob.rigidbody2D.isKinematic);
		Engine.Run (0.35f);
		Assert.True (L.bob.isEatedByBumblbee);
		bitten ();
		Engine.Run (1.5f);
		Assert.Equal ("after_attack", anim (bee));

		// `fire` disables the first collider at once and the bee is destroyed within 1.1 s.
		burnt.fire ();
		Assert.Equal ("fire", anim (burnt));
		Assert.False (burnt.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		Engine.Run (1.1f);
		Assert.True (burnt == null);
	}

	[Fact]
	public void levelIcecubeBreaksWhenTappedAndReleasesItsWasp () {
		LevelIcecube cube = null;
		LevelWasp frozen = null;
		level (c => {
			cube = at (O.item<LevelIcecube> ("icecube", c), -4f, 1f);
			// The ice graphics start on `broken` but with time scale 0, so the animation does not
			// play until the cube is tapped.
			O.spine ("graphics", cube.transform, "broken");
			O.touchZone (cube.transform);
			O.zone (cube.transform, "solid");
			// The frozen wasp is a child of the cube and plays `frost` while `isFrost` is set.
			frozen = wasp (cube.transform);
			frozen.isFrost = true;
			cube.isWithWasp = true;
		});
		var ice = cube.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
		Assert.Equal (0f, ice.timeScale);
		Assert.Equal ("frost", anim (frozen));
		Engine.Run (2f);
		Assert.Equal ("broken", ice.AnimationName);

		// Tapping disables the cube's collider and moves the wasp to the level container at z -1,
		// where it defrosts; the cube is gone 1.05 s later and the wasp flies on to Bob.
		L.click (cube.transform.FindChild ("touch_zone"));
		Assert.False (cube.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		Assert.Same (L.container, frozen.transform.parent);
		Assert.Equal (-1f, frozen.transform.position.z);
		Assert.Equal ("defrosts", anim (frozen));
		Engine.Run (1.05f);
		Assert.True (cube == null);
		Assert.Equal ("fly", anim (frozen));
		runUntil (() => frozen == null, 1f);
		bitten ();
	}
}
