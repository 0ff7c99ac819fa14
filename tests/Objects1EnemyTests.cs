/*
 * Tests for level enemies that catch Bob where he stands or as he walks by (frog, spider, trap,
 * worm, crocodile, fish, flower, crab, pangolins, a spray lever). `level` loads a level with one
 * enemy set at (x, 0), waits 2.1 s for the door, walks Bob to -1.5 and only then opens the
 * `failed` listener. `enemy` gives an item its spine graphics and a trigger zone. `caught` is the
 * common ending: it waits for the failure, then checks that `reload_level_request` arrives once,
 * within 0.1 s either side of the enemy's `delayForLevelFail`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using L = LevelScene;
using O = Objects1Scene;
using static Objects1Scene;

public class Objects1EnemyTests : GameTest
{
	/// <summary>
	/// Set by `level` after Bob has left the door; `caught` and the tests read it.
	/// </summary>
	List<UnityEngine.Object> failed;

	// Loads the smallest level with the enemy in level_container at (x, 0) and lets Bob out of the enter door.
	T level<T> (float x_in, Func<Transform, T> build_in) where T : Component {
		T enemy = null;
		L.load (1, 1, c => {
			enemy = build_in (c);
			// The position is set after the builder returns, so it overrides any position the
			// builder set on the returned object; other objects keep the position the builder gave
			// them.
			enemy.transform.position = new Vector3 (x_in, 0f, 0f);
		});
		Engine.Run (2.1f);
		L.moveBob (-1.5f);
		failed = L.listen ("levelFailed");
		return enemy;
	}

	/// <summary>
	/// Adds one spine child for each name given, then a trigger zone on the enemy itself.
	/// </summary>
	static T enemy<T> (Transform level_in, string name_in, params string[] graphics_in) where T : Component {
		var e = O.item<T> (name_in, level_in);
		foreach (var g in graphics_in) {
			O.spine (g, e.transform);
		}
		O.zone (e.transform);
		return e;
	}

	// The enemy plays its animation, Bob is gone, the level fails once and asks for its reload once, after the enemy's
	// delay; the achievement is kept.
	void caught (Component enemy_in, string anim_in, float delay_in, string achievement_in) {
		// Waits up to 8 s; enemies with a slow grab animation need the margin.
		runUntil (() => failed.Count > 0, 8f);
		// Listening starts only after the failure, so any reload posted before it is not counted.
		var reload = L.listen ("reload_level_request");
		Assert.Equal (anim_in, anim (enemy_in));
		Assert.False (L.bob.gameObject.activeSelf);
		Assert.Single (failed);
		if (achievement_in != null) {
			Assert.True (AchievementsManager.instance.localAchievementComplete (achievement_in));
		}
		// With delay 1.5 there must be no reload at 1.4 s and exactly one by 1.6 s, and still a
		// single failure.
		Engine.Run (delay_in - 0.1f);
		Assert.Empty (reload);
		Engine.Run (0.2f);
		Assert.Single (reload);
		Assert.Single (failed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelFrogHopsOnItsSpineEventsAndEatsBob () {
		var frog = level (-3f, c => {
			var f = O.item<LevelFrog> ("frog", c);
			// Speed 2 is what the frog's `circle` body gets as x velocity while a hop is moving.
			f.speed = 2f;
			f.delayForLevelFail = 1.5f;
			f.gameObject.AddComponent<Rigidbody2D> ();
			// Each one-second jump carries two spine events: `move forward` at 0.2 s gives the
			// circle velocity, and `in_place` at 0.8 s stops it.
			O.spine ("graphics", f.transform).anim ("sitting_on_the_ground", 0.5f).anim ("grabbed_bob", 1f).anim ("chews", 1f)
				.anim ("jumping", 1f, "move forward", 0.2f, "in_place", 0.8f);
			// The sensor is a trigger collider with a ColliderExtension, through which the frog
			// notices Bob.
			O.child ("sensor", f.transform, typeof(ColliderExtension)).AddComponent<BoxCollider2D> ().isTrigger = true;
			O.child ("circle", f.transform, typeof(Rigidbody2D));
			return f;
		});
		// 2.1 s in: the third hop is in the air (0.2-0.8 s of each 1 s jump).
		Assert.Equal ("jumping", anim (frog));
		Assert.Equal (new Vector2 (2f, 0f), frog.circle.velocity);
		Engine.Run (0.3f);
		// 0.3 s later the hop has passed `in_place`, so the velocity is back to zero.
		Assert.Equal (Vector2.zero, frog.circle.velocity);

		L.moveBob (-2.2f);
		// Being grabbed removes Bob's Rigidbody2D, so physics no longer moves him; he ends at x
		// -2, not at the frog's starting -3.
		Assert.Null (L.bob.GetComponent<Rigidbody2D> ());
		caught (frog, "grabbed_bob", 1.5f, "Frog_1_Times");
		Assert.True (L.bob.transform.position.x == -2f);
	}

	[Fact]
	public void levelSpiderPullsBobUnderItselfAndFailsTheLevelOnce () {
		var spider = level (-3f, c => enemy<LevelSpider> (c, "spider", "graphics", "front_graphics"));
		spider.delayForLevelFail = 1.5f;
		L.moveBob (-2.3f);
		Engine.Run (0.35f);
		// After 0.35 s Bob, who stopped at -2.3, has been pulled to between -2.7 and -2.6, toward
		// the spider at -3; when the catch ends he is at -3.
		Assert.InRange (L.bob.transform.position.x, -2.7f, -2.6f);
		caught (spider, "grabbed_bob", 1.5f, "Spider_1_Times");
		Assert.Equal (-3f, L.bob.transform.position.x);
		Assert.Equal ("bobs", anim (spider));
	}

	[Fact]
	public void levelTrapSnapsBobAndCloses () {
		var trap = level (-3f, c => enemy<LevelTrap> (c, "trap", "graphics"));
		trap.delayForLevelFail = 1.5f;
		L.moveBob (-2.5f);
		// The trap blocks Bob the moment he steps in, and when it closes he is at its own position
		// (-3, 0).
		Assert.True (L.bob.isBlocked);
		caught (trap, "Bob_trapped", 1.5f, "Trap_1_Times");
		Assert.True (L.bob.transform.position.x == -3f && L.bob.transform.position.y == 0f);
	}

	[Fact]
	public void levelWormOnlyKnocksUnderAPlatformAndOtherwiseSwallowsBob () {
		var worm = level (-3f, c => {
			var w = enemy<LevelWorm> (c, "worm", "graphics", "front_graphics");
			w.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ().anim ("attacks_board", 1f).anim ("statics", 1f)
				.anim ("grabbed_bob", 1f, "replacement_bob", 0.5f);
			return w;
		});
		worm.delayForLevelFail = 1.5f;
		// A movable platform at (-3, 0.8) lies over the worm; while it is there, the worm attacks
		// the board and Bob stays active.
		var board = O.body ("movable_platform", new Vector3 (-3f, 0.8f, 0f), "main", L.container);
		L.moveBob (-2.5f);
		// Three frames let the trigger contacts be reported before the check.
		frames (3);
		Assert.Equal ("attacks_board", anim (worm));
		Assert.True (L.bob.gameObject.activeSelf);
		Assert.Contains ("Worm_Knocks", O.sounds);

		// `O.body` returns a collider two levels below the body's root, so the root is destroyed
		// to remove the whole platform; with no board the worm grabs Bob and turns his sensor off.
		UnityEngine.Object.Destroy (board.transform.parent.parent.gameObject);
		frames (3);
		Assert.Equal ("grabbed_bob", anim (worm));
		Assert.False (L.bob.transform.FindChild ("sensor").gameObject.activeSelf);
		caught (worm, "grabbed_bob", 1.5f, "Worm_1_Times");
	}

	[Fact]
	public void levelCrocodileLetsBobGoOffAndEatsHimAfterBobTime () {
		var croc = level (-3f, c => enemy<LevelCrocodile> (c, "crocodile", "graphics"));
		// `bobTime` 1 s is how long Bob may stand on the crocodile; stepping off after 0.5 s frees
		// him and resets `numOfCrocodiles` to 0.
		croc.bobTime = 1f;
		croc.delayForLevelFail = 1.5f;
		L.moveBob (-2.5f);
		Assert.True (L.bob.isBlocked);
		Assert.Equal ("goes_on_crocodiles", L.bob.bob.AnimationName);
		Assert.Equal ("bob_on_a_crocodile", anim (croc));
		Engine.Run (0.5f);
		L.moveBob (-1f);
		Assert.False (L.bob.isBlocked);
		Assert.Equal (0, L.bob.numOfCrocodiles);
		// 1.3 s later the crocodile is back to `statics` without having failed the level.
		Engine.Run (1.3f);
		Assert.Empty (failed);
		Assert.Equal ("statics", anim (croc));

		// Standing on it a second time past `bobTime` (1.05 s > 1 s) makes it grab him.
		L.moveBob (-2.5f);
		Engine.Run (1.05f);
		Assert.Equal ("grabbed_bob", anim (croc));
		Assert.Empty (failed);
		caught (croc, "grabbed_bob", 1.5f, "Crocodile_1_Times");
		Assert.True (L.bob.transform.position.x == -3f);
	}

	[Fact]
	public void levelFishComesUpUnderBob () {
		var fish = level (-3f, c => enemy<LevelFish> (c, "fish", "graphics"));
		fish.delayForLevelFail = 1.5f;
		// The animation is set beforehand; when Bob arrives at -2.5 the fish jumps to his x and to
		// 1.5 below his y, and its graphics are enabled.
		fish.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ().AnimationName = "attack";
		L.moveBob (-2.5f);
		Assert.True (fish.transform.position == new Vector3 (-2.5f, L.bob.transform.position.y - 1.5f, 0f));
		Assert.True (fish.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ().enabled);
		Engine.Run (0.05f);
		Assert.Empty (failed);
		caught (fish, "attack", 1.5f, "Water_1_Times");
	}

	[Fact]
	public void levelFlowerKillerHidesWhenTappedAndEatsBobLater () {
		var flower = level (-3f, c => {
			var f = enemy<LevelFlowerKiller> (c, "flower", "graphics");
			O.touchZone (f.transform);
			return f;
		});
		flower.delayForLevelFail = 1.5f;
		// The first send event is renamed so the tap post can be listened for.
		flower.levelItem.sendEvents[0] = "flower_hidden";
		var hidden = L.listen ("flower_hidden");
		L.click (flower.transform.FindChild ("touch_zone"));
		Assert.Single (hidden);
		Assert.Equal ("buries", anim (flower));
		L.moveBob (-2.5f);
		// Once buried, the flower does not fail the level for at least 4.5 s and Bob stays where
		// he stopped; after another second it is back to `statics` and grabs him, with no
		// achievement checked.
		Engine.Run (4.5f);
		Assert.Empty (failed);
		Assert.True (L.bob.transform.position.x == -2.5f);

		Engine.Run (1f);
		Assert.Equal ("statics", anim (flower));
		caught (flower, "grabbed_bob", 1.5f, null);
		Assert.True (L.bob.transform.position.x == -3f);
	}

	[Fact]
	public void levelCrabBuriesWhenTappedAndCatchesBobLater () {
		var crab = level (-3f, c => {
			var k = enemy<LevelCrab> (c, "crab", "graphics", "graphics_front");
			O.child ("front_ground", k.transform, typeof(tk2dSprite));
			O.touchZone (k.transform);
			return k;
		});
		crab.delayForLevelFail = 1.5f;
		crab.levelItem.sendEvents[0] = "crab_pressed";
		// The crab's first send event is also switched on; by the time of the catch it has been
		// posted twice, once for the tap and once more afterward.
		crab.levelItem.sendEventsEnable[0] = true;
		var pressed = L.listen ("crab_pressed");
		L.click (crab.transform.FindChild ("touch_zone"));
		Assert.Single (pressed);
		Assert.Equal ("buries", anim (crab));
		Assert.Equal ("buries_topsheet", anim (crab, "graphics_front"));
		L.moveBob (-2.5f);
		// 5.6 s buried, then `runUntil` with its default limit for the catch.
		Engine.Run (5.6f);
		runUntil (() => failed.Count > 0);
		Assert.Equal ("grabbed_bob_topsheet", anim (crab, "graphics_front"));
		caught (crab, "grabbed_bob", 1.5f, "Crab_1_Times");
		Assert.Equal (2, pressed.Count);
	}

	[Fact]
	public void levelPangolinHidesWhenTappedAndItsPartnerEmergesAndCatchesBob () {
		LevelPangolin first = null, second = null;
		level (-3f, c => {
			first = enemy<LevelPangolin> (c, "pangolin_first", "graphics");
			O.touchZone (first.transform);
			first.delayForLevelFail = 1.5f;
			first.GetComponent<LevelItem> ().sendEvents[0] = "pangolin_hid";
			first.GetComponent<LevelItem> ().sendEventsEnable[0] = true;
			second = enemy<LevelPangolin> (c, "pangolin_second", "graphics");
			O.touchZone (second.transform);
			second.transform.position = new Vector3 (-6f, 0f, 0f);
			// An inactive pangolin ignores taps: clicking it posts nothing.
			second.isActive = false;
			return first;
		});
		var hid = L.listen ("pangolin_hid");
		L.click (second.transform.FindChild ("touch_zone"));
		Assert.Empty (hid);
		L.click (first.transform.FindChild ("touch_zone"));
		Assert.Single (hid);
		Assert.Equal ("disappears_into_the_bushes", anim (first));
		// 1.05 s after the first hides, the second emerges at -6, where Bob is then walked to be
		// caught; the first's collider stays off.
		Engine.Run (1.05f);
		Assert.Equal ("emerges_from_the_bushes", anim (second));
		Engine.Run (0.5f);
		L.moveBob (-6f);
		caught (second, "grabbed_bob", 1.5f, "Lizzard_1_Times");
		Assert.False (first.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
	}

	[Fact]
	public void levelDiklofosLeverSpraysTheSpiderWhichThenSparesBob () {
		LevelSpider spider = null;
		// The returned diklofos is the object `level` places, at -6; the spider is moved to -3
		// inside the builder and keeps that position.
		var spray = level (-6f, c => {
			spider = enemy<LevelSpider> (c, "spider(Clone)", "graphics", "front_graphics");
			spider.transform.position = new Vector3 (-3f, 0f, 0f);
			var d = O.item<LevelDiklofos> ("diklofos", c);
			O.spine ("graphics", d.transform);
			// The lever starts at local y 1.2 and takes input through its BoxCollider and
			// tk2dUIItem.
			O.child ("moving_item", d.transform, typeof(BoxCollider), typeof(tk2dUIItem)).transform.localPosition = new Vector3 (0f, 1.2f, 0f);
			return d;
		});
		var lever = spray.movingItem;
		Assert.Equal ("lever_static", anim (spray));
		// Treats the screen height as 10 world units; a drag of 0.3 units down takes the lever
		// from 1.2 to about 0.9, checked as 0.89 to 0.91.
		var perUnit = Screen.height / 10f;
		Input.SetMousePosition (new Vector3 (100f, Screen.height / 2f, 0f));
		Input.PressMouse (0);
		frames ();
		// The mouse is pressed and one frame passes before the lever gets its down event, so the
		// drag that follows is tracked.
		lever.SimulateDown ();
		Input.SetMousePosition (new Vector3 (100f, Screen.height / 2f - 0.3f * perUnit, 0f));
		frames ();
		Assert.InRange (lever.transform.localPosition.y, 0.89f, 0.91f);
		Assert.Equal ("toxic_cloud_start", anim (spray));
		Assert.Equal ("sneezes_start", anim (spider));
		// Pulling the lever starts the toxic cloud; the spider sneezes, plays a coughing sound and
		// becomes `isToxic`.
		Assert.True (spider.isToxic);
		Assert.Contains ("Spider_Coughing", O.sounds);
		Engine.Run (1f);
		Assert.Equal ("toxic_cloud_fixated", anim (spray));
		Assert.Equal ("sneezes_fixated", anim (spider));

		L.moveBob (-3f);
		// After the release the lever springs back to 1.2 within 0.3 s; the toxic spider leaves
		// Bob active with his Rigidbody2D, and 3.5 s later lever and spider are back at rest.
		Input.ReleaseMouse (0);
		Engine.Run (0.3f);
		Assert.Equal (1.2f, lever.transform.localPosition.y, 4);
		Assert.True (L.bob.gameObject.activeSelf);
		Assert.NotNull (L.bob.GetComponent<Rigidbody2D> ());
		Engine.Run (3.5f);
		Assert.Equal ("lever_static", anim (spray));
		Assert.Equal ("statics", anim (spider));
		Assert.False (spider.isToxic);
		Assert.Empty (failed);
		Assert.Empty (Engine.Exceptions);
	}
}
