/*
 * Builds small scenes around single level objects with the shared scene helpers (item, spine,
 * zone, rigid, trigger, L.play, Engine.Build). It then drives game time with runUntil, Engine.Run
 * and frames, and checks animations, positions, posted notifications and the recorded sounds list.
 * hopper and bee are builders used by several tests, and magicFly is used by one. Every test ends
 * by asserting that Engine.Exceptions is empty, so an exception thrown inside the engine during
 * the run fails the test even when all other checks pass.
 */
using UnityEngine;
using Xunit;
using L = LevelScene;
using static Objects1Scene;
using static Objects2Scene;
using static Objects3Scene;

// Branches of the level objects the first tests leave untried: patrols that turn, the frog's other ends, the
// worm's bomb, the fire's timer, the press's return, the gun's other targets, the way back from fly mode.
public class ObjectsGapTests : GameTest
{
	// The frog of its prefab, its body following the "circle" wheel through a hinge.
	static LevelFrog hopper (Transform parent_in, float x_in) {
		// frog places the prefab's object at x_in. The next lines give the "circle" child a
		// 0.2-radius collider and tie the frog's own body to the circle's rigidbody with a hinge.
		var f = frog (parent_in, x_in);
		var circle = f.transform.FindChild ("circle");
		circle.gameObject.AddComponent<CircleCollider2D> ().radius = 0.2f;
		f.gameObject.AddComponent<HingeJoint2D> ().connectedBody = circle.rigidbody2D;
		// The first test reads this speed back as the circle's velocity, (-2, 0) once the frog
		// heads left.
		f.speed = 2f;
		// These lengths set the timings the tests wait on: sitting and rightabout each last 0.5 s,
		// and jumping lasts 1 s with "move forward" at 0.2 and "in_place" at 0.8.
		f.graphics ().anim ("sitting_on_the_ground", 0.5f).anim ("rightabout", 0.5f).anim ("jumping", 1f, "move forward", 0.2f, "in_place", 0.8f)
			.anim ("falls", 1f).anim ("cook", 1f).anim ("pressed_down", 1f).anim ("fire", 1f).anim ("sleeps", 1f).anim ("wakes", 1f)
			.anim ("grabbed_bob", 1f).anim ("chews", 1f);
		return f;
	}

	// A bumblebee on its path (a point at each x, at height y) in "<name>" group, speed 5.
	static LevelBumblebee bee (string name_in, float y_in, params float[] xs_in) {
		// The "path" child's "point" children hold the stops in the order of xs_in, and the bee
		// goes into the same group as the path.
		var group = Scenes.add (name_in).transform;
		var path = Scenes.add ("path", group).transform;
		foreach (var x in xs_in) {
			Scenes.add ("point", path).transform.position = new Vector3 (x, y_in, 0f);
		}
		var b = item<LevelBumblebee> ("bumblebee", group);
		b.speed = 5f;
		spine ("graphics", b.transform);
		zone (b.transform);
		b.transform.FindChild ("colliders").gameObject.AddComponent<Rigidbody2D> ();
		// The bee starts on the first point, so xs_in needs at least one value or the index
		// throws.
		return b.at (xs_in[0], y_in);
	}

	[Fact]
	public void frogTurnsAtItsTriggerAfterTheHopThenFallsIntoThePit () {
		// The walker starts at x 0, frog_trigger_1 sits at 1.8 and the fall trigger at -2.5, to
		// its left.
		LevelFrog walker = null;
		Engine.Build (() => {
			soundObjects ();
			var level = Scenes.add ("level_container", Scenes.add ("level").transform).transform;
			walker = hopper (level, 0f);
			Scenes.add<BoxCollider2D> ("frog_trigger_1").transform.position = new Vector3 (1.8f, 0f, 0f);
			trigger ("trigger_fall(Clone)", -2.5f, 0f, level);
		});
		var look = walker.graphics ();
		// Waits for the first landing past x 1. The frog is expected to sit near 1.2, short of the
		// trigger's x, while its graphics are still mirrored (scale -1).
		runUntil (() => look.AnimationName == "sitting_on_the_ground" && walker.transform.position.x > 1f, 3f);
		Assert.InRange (walker.transform.position.x, 1.15f, 1.25f);
		Assert.Equal (-1f, look.transform.localScale.x);
		// rightabout flips the graphics scale to 1. The wheel then rolls at -speed toward the fall
		// trigger.
		runUntil (() => look.AnimationName == "rightabout", 1f);
		Assert.Equal (1f, look.transform.localScale.x);
		runUntil (() => walker.circle.velocity.x < 0f, 1.5f);
		Assert.Equal (new Vector2 (-2f, 0f), walker.circle.velocity);
		// When the frog falls, its body turns kinematic and the wheel object is switched off.
		runUntil (() => look.AnimationName == "falls", 4f);
		Assert.True (walker.rigidbody2D.isKinematic);
		Assert.False (walker.circle.gameObject.activeSelf);
		Assert.Contains ("Frog_IsFalling", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void sleepingFrogTurnsToTheBobBehindItAndEatsHimAndAPresentCrushesACook () {
		// The sleeper sits at -4 and gives up the level 1 s after grabbing Bob. The cook sits at
		// 4, with a rigid present starting 5 units above it.
		LevelFrog sleeper = null, cook = null;
		Rigidbody2D present = null;
		L.play (1, 2, c => {
			sleeper = hopper (c, -4f);
			sleeper.isSleep = true;
			sleeper.delayForLevelFail = 1f;
			cook = hopper (c, 4f);
			cook.isCheff = true;
			present = rigid ("Present", 4f, 5f, c, false);
		});
		var failed = L.listen ("levelFailed");
		Assert.Equal ("sleeps", anim (sleeper));
		Assert.Equal ("cook", anim (cook));
		// At -4.6 Bob is on the sleeper's left. The sleeper wakes, and once the 1 s "wakes"
		// animation ends it turns (scale 1) toward him.
		L.moveBob (-4.6f);
		Assert.Equal ("wakes", anim (sleeper));
		Engine.Run (1.05f);
		Assert.Equal ("rightabout", anim (sleeper));
		Assert.Equal (1f, sleeper.graphics ().transform.localScale.x);
		// levelFailed arrives within delayForLevelFail of the grab. By then Bob has been pulled to
		// x -5 and hidden.
		runUntil (() => failed.Count > 0, 1f);
		Assert.Equal ("grabbed_bob", anim (sleeper));
		Assert.Equal (-5f, L.bob.transform.position.x, 3);
		Assert.False (L.bob.gameObject.activeSelf);

		// Dropping the present onto the cook presses it down. One frame later its Rigidbody2D and
		// its circle are gone, and Unity's == reports a destroyed object as null.
		moveTo (present, 4f, 0.5f);
		Assert.Equal ("pressed_down", anim (cook));
		frames ();
		Assert.Null (cook.GetComponent<Rigidbody2D> ());
		Assert.True (cook.circle == null);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void bumblebeePatrolsItsPathTurningTowardEachEndAndPausingThere () {
		// Path points at x 0 and 3, height 2, speed 5, so each leg takes about 0.6 s.
		LevelBumblebee b = null;
		Engine.Build (() => b = bee ("bees", 2f, 0f, 3f));
		frames ();
		Assert.Equal ("turn", anim (b));
		Assert.False (b.graphix.skeleton.flipX);
		runUntil (() => b.transform.position.x == 3f, 1f);
		Assert.Equal (2f, b.transform.position.y);
		// At the end point the bee waits: 0.8 s later it is still at 3, playing rightabout and now
		// flipped.
		Engine.Run (0.8f);
		Assert.Equal (3f, b.transform.position.x);
		Assert.Equal ("rightabout", anim (b));
		Assert.True (b.graphix.skeleton.flipX);
		// It leaves the end in "turn". After reaching x 0, it unflips again within a second.
		runUntil (() => b.transform.position.x < 3f, 0.4f);
		Assert.Equal ("turn", anim (b));
		runUntil (() => b.transform.position.x == 0f, 1f);
		runUntil (() => !b.graphix.skeleton.flipX, 1f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void wormSwallowsTheBombThatFallsInAndStopsBob () {
		// The worm sits at -4, and the bomb starts 3 units above it at x -4.3.
		LevelWorm worm = null;
		Rigidbody2D bomb = null;
		L.play (1, 2, c => {
			worm = item<LevelWorm> ("worm", c);
			spine ("graphics", worm.transform).anim ("statics", 1f).anim ("grabbed_bomb", 1f).anim ("padded_bomb", 1f);
			spine ("front_graphics", worm.transform);
			zone (worm.transform);
			worm.at (-4f, 0f);
			bomb = rigid ("bomb", -4.3f, 3f, c, false);
		});
		// Once the bomb lands in the worm, the bomb goes kinematic, the worm grabs it, and Bob
		// stops and hides.
		moveTo (bomb, -4.3f, 0.2f);
		Assert.True (bomb.isKinematic);
		Assert.Equal ("grabbed_bomb", anim (worm));
		Assert.True (L.bob.isStopped);
		Assert.Equal ("hiding", L.bob.bob.AnimationName);
		// After the bomb object is destroyed and 0.3 s pass, the worm shows "padded_bomb" and the
		// explosion sound has played. Bob is still active, so he was not killed.
		runUntil (() => bomb == null, 1f);
		Engine.Run (0.3f);
		Assert.Equal ("padded_bomb", anim (worm));
		Assert.Contains ("Worm_Explosion", sounds);
		Assert.True (L.bob.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fireOnATimerRisesAndFadesInTurnUntilItBurnsBob () {
		// Timer: 4 s hidden, then a repeating 3 s cycle (fireTime 2 plus interval 1). "appearance"
		// at t, "looped_fire" at t+1, "fade" at t+2, "appearance" again at t+3.
		LevelFireInterval fire = null;
		L.play (1, 2, c => {
			fire = item<LevelFireInterval> ("fire", c);
			fire.delayBeforeStart = 4f;
			fire.fireTime = 2f;
			fire.interval = 1f;
			spine ("graphics", fire.transform);
			zone (fire.transform);
			fire.at (-4f, 0f);
		});
		var look = fire.graphics ();
		var trigger = fire.transform.FindChild ("colliders").FindChild ("trigger").gameObject;
		// The graphics stay disabled during delayBeforeStart.
		Assert.False (look.enabled);
		runUntil (() => look.AnimationName == "appearance", 4f);
		// The trigger child is on only during "looped_fire", so only that phase can burn Bob.
		Assert.False (trigger.activeSelf);
		Engine.Run (1.05f);
		Assert.Equal ("looped_fire", look.AnimationName);
		Assert.True (trigger.activeSelf);
		Engine.Run (1f);
		Assert.Equal ("fade", look.AnimationName);
		Assert.False (trigger.activeSelf);
		Engine.Run (1f);
		Assert.Equal ("appearance", look.AnimationName);
		// Second cycle: 1.05 s after "appearance" the fire is looped and burns Bob when he is
		// moved onto it.
		Engine.Run (1.05f);
		L.moveBob (-4f);
		Assert.Equal ("burns", L.bob.bob.AnimationName);
		// Burning Bob does not stop the timer. 3 s later, at t+4.05 of that cycle, it is in
		// "looped_fire" again.
		Engine.Run (3f);
		Assert.Equal ("looped_fire", look.AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void pressGoesBackASecondAfterItReachesTheGround () {
		// A press whose points are x 0 and 4, moved by press_go and reporting press_stopped, with
		// a press trigger child and ground at x 4.
		LevelMovablePlatform press = null;
		Engine.Build (() => {
			soundObjects ();
			press = Objects2bScene.platform<LevelMovablePlatform> ("Press", new[] { "press_go" }, new[] { "", "press_stopped" }, 0f, 4f);
			zone (item<LevelPressTrigger> ("press_trigger", press.transform).transform);
			body ("ground", new Vector3 (4f, 0f, 0f), "c");
		});
		frames ();
		var go = listen ("press_go");
		var stopped = listen ("press_stopped");
		post ("press_go");
		// The first stop is on the ground at x 4.
		runUntil (() => stopped.Count == 1, 2f);
		Assert.Equal (4f, press.transform.position.x);
		// No second press_go within 0.6 s of the stop. The next one comes within another 0.5 s,
		// about a second after the stop, and its sender is the press trigger, which sends the
		// press back to x 0.
		Engine.Run (0.6f);
		Assert.Single (go);
		runUntil (() => go.Count == 2, 0.5f);
		Assert.IsType<LevelPressTrigger> (go[1]);
		runUntil (() => stopped.Count == 2, 2f);
		Assert.Equal (0f, press.transform.position.x);
		Assert.Contains ("Press_Short", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void platformGoesToEitherEndOrOneBackOnItsEvents () {
		LevelMovablePlatform p = null;
		// Points at x 0, 2, 4 and 6. In the events array, back_one, back_all and front_all sit at
		// indices 1, 3 and 4.
		Engine.Build (() => p = Objects2bScene.platform<LevelMovablePlatform> ("lift", new[] { "", "back_one", "", "back_all", "front_all" }, new[] { "", "ends" }, 0f, 2f, 4f, 6f));
		frames ();
		var ends = listen ("ends");
		// A second front_all posted while moving adds no stop: only one "ends" arrives, at 6, and
		// none in the following second.
		post ("front_all");
		frames (10);
		post ("front_all");
		runUntil (() => ends.Count == 1, 3f);
		Assert.Equal (6f, p.transform.position.x);
		Engine.Run (1f);
		Assert.Single (ends);
		// back_one moves a single point back, from 6 to 4.
		post ("back_one");
		runUntil (() => ends.Count == 2, 2f);
		Assert.Equal (4f, p.transform.position.x);
		// At speed 20, back_all covers the 4 units to point 0 within the wait and resets
		// currentPoint to 0.
		p.speed = 20f;
		post ("back_all");
		runUntil (() => ends.Count == 3, 3f);
		Assert.Equal (0f, p.transform.position.x);
		Assert.Equal (0, p.currentPoint);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void gunFireballPressesAButtonBreaksABlockGunAndBurnsABumblebeeAndAFrog () {
		LevelBlockGun block = null;
		LevelBumblebee burnt = null;
		LevelFrog cook = null;
		Engine.Build (() => {
			soundObjects ();
			var level = Scenes.add ("level", Scenes.add ("scene").transform).transform;
			var shots = new[] { "at_button", "at_block", "at_bee", "at_frog" };
			// Gun i sits at (10, 2i), aims at (0, 2i) and fires on shots[i]. This lines each ball
			// up with one target at x 6: button at y 0, block at 2, bee at 4, frog at 6.
			for (var i = 0; i < 4; i++) {
				PartsScene.gun (level, 10f, 2f * i, 0f, 2f * i, shots[i]);
			}
			Objects2Scene.button ("button", true, "pressed").at (6f, 0f);
			block = item<LevelBlockGun> ("block_gun", null, null, new[] { "gun_broken" });
			spine ("graphics", block.transform);
			Scenes.add ("block", Scenes.add ("colliders", block.transform).transform, typeof(BoxCollider2D));
			block.at (6f, 2f);
			burnt = bee ("bees", 4f, 6f);
			cook = hopper (level, 6f).at (6f, 6f);
			cook.isCheff = true;
			cook.GetComponent<BoxCollider2D> ().size = new Vector2 (0.4f, 0.4f);
		});
		frames ();
		var pressed = listen ("pressed");
		var broken = listen ("gun_broken");
		foreach (var shot in new[] { "at_button", "at_block", "at_bee", "at_frog" }) {
			post (shot);
		}
		// Within 0.4 s all four balls have hit: the button posts "pressed" once, and the block,
		// bee and frog take their hit animations while each ball plays "burn_away".
		Engine.Run (0.4f);
		Assert.Single (pressed);
		Assert.Equal ("destroyed", anim (block));
		Assert.Equal ("fire", anim (burnt));
		Assert.Equal ("fire", anim (cook));
		Assert.Equal (4, System.Array.FindAll (Object.FindObjectsOfType<LevelGunFireBall> (), f => f.graphics ().AnimationName == "burn_away").Length);
		// After 1.2 s more, the block has posted gun_broken once, the bee and the block are
		// destroyed, and no fireball is left.
		Engine.Run (1.2f);
		Assert.Single (broken);
		Assert.True (burnt == null && block == null);
		Assert.Empty (Object.FindObjectsOfType<LevelGunFireBall> ());
		Assert.Contains ("Frog_Burn", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Builds a magic fly at (x_in, 0) under parent_in with its zone and graphics.
	/// </summary>
	static LevelMagicFly magicFly (Transform parent_in, float x_in) {
		var fly = item<LevelMagicFly> ("magic_fly", parent_in);
		zone (fly.transform);
		spine ("graphics", fly.transform);
		return fly.at (x_in, 0f);
	}

	[Fact]
	public void secondMagicFlyTurnsTheFlyingBobBackIntoASnail () {
		LevelMagicFly there = null, back = null;
		L.play (1, 2, c => {
			there = magicFly (c, 3f);
			back = magicFly (c, 6f);
		});
		// The first fly at x 3 turns Bob into the flyer. The test waits for its idle
		// "static_bobofly" before Bob reaches the second fly at 6.
		L.moveBob (3f);
		runUntil (() => L.bob.bob.AnimationName == "static_bobofly", 2f);
		L.moveBob (6f);
		// The second fly clears isFly at once, starts the conversion animation, switches itself
		// off and plays the snail sound. Bob walks ("go") again within 2 s.
		Assert.False (L.bob.isFly);
		Assert.Equal ("conversion_bob_bobofly", L.bob.bob.AnimationName);
		Assert.Equal ("off", anim (back));
		Assert.Contains ("Bob_TransformToSnail", sounds);
		runUntil (() => L.bob.bob.AnimationName == "go", 2f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void clickableAnimationStepsThroughItsClicksAndItsSpecialAnimationHidesTheStarAgain () {
		LevelInteractiveAnimation obj = null;
		Engine.Build (() => {
			soundObjects ();
			// The tree reacts to "special" and can post star, star_hidden and anim_end.
			obj = item<LevelInteractiveAnimation> ("tree", null, new[] { "special" }, new[] { "star", "star_hidden", "anim_end" });
			obj.specialAnimName = "special";
			spine ("graphics", obj.transform).anim ("static_1", 1f).anim ("click_1", 1f).anim ("click_2", 1f, "show_star", 0.5f)
				.anim ("special", 1f, "hide_star", 0.5f);
			touchZone (obj.transform);
		});
		frames ();
		var star = listen ("star");
		var hidden = listen ("star_hidden");
		var ends = listen ("anim_end");
		var zone = obj.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		// The 1 s static_1 finishes before any click and posts anim_end once.
		Engine.Run (1.05f);
		Assert.Single (ends);
		// Each click moves to the next click animation and plays a "_Press" sound. The second
		// click is made only after click_1 has finished.
		zone.SimulateClick ();
		Assert.Equal ("click_1", anim (obj));
		Engine.Run (1.05f);
		zone.SimulateClick ();
		Assert.Equal ("click_2", anim (obj));
		Assert.Equal (2, sounds.FindAll (s => s.EndsWith ("_Press")).Count);
		// click_2's show_star event at 0.5 s posts "star" and switches the touch zone off.
		Engine.Run (0.6f);
		Assert.Single (star);
		Assert.False (zone.gameObject.activeSelf);
		// "special" runs the special animation. Its hide_star event at 0.5 s posts star_hidden and
		// switches the touch zone back on.
		post ("special");
		Assert.Equal ("special", anim (obj));
		Engine.Run (0.6f);
		Assert.Single (hidden);
		Assert.True (zone.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void tiledDoorLockedOnOpeningStaysOpen () {
		LevelTiledDoor door = null;
		Engine.Build (() => {
			soundObjects ();
			// The door starts closed and is driven by "open" and "close".
			door = tiledDoor<LevelTiledDoor> ("door_1", false, "open", "close");
			door.toLockOnOpen = true;
		});
		frames ();
		post ("open");
		// Opening shrinks the door's height to 0. Because toLockOnOpen is set, a later "close"
		// leaves it at 0, and the only sound heard is the single opening one.
		runUntil (() => door.size ().y == 0f, 2f);
		post ("close");
		Engine.Run (1.2f);
		Assert.Equal (0f, door.size ().y);
		Assert.Equal (new[] { "Door_Right" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fakeExitHandsOverToTheRealExitOnceItHasAppeared () {
		LevelFakeExit fake = null;
		GameObject exit = null;
		Engine.Build (() => {
			soundObjects ();
			exit = Scenes.add ("exit");
			// The fake exit shows on "show" and has a show_exit_door flag. The "exit" object is
			// meant to take over from it.
			fake = item<LevelFakeExit> ("fake_exit", null, new[] { "show" });
			fake.show_exit_door = true;
			spine ("graphics", fake.transform);
			spine ("pointer", fake.transform);
			zone (item<LevelTrigger> ("Trigger", fake.transform).transform);
		});
		frames ();
		Assert.False (exit.activeSelf);
		post ("show");
		Assert.Equal ("appears", anim (fake));
		// Between the post and 1.1 s later, the real exit becomes active and the fake one is
		// switched off.
		Engine.Run (1.1f);
		Assert.True (exit.activeSelf);
		Assert.False (fake.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}
}
