/*
 * Plays out the story scenes of level characters. Each test builds a small scene with Engine.Build
 * or LevelScene.load, stubbing the Spine graphics with named animations whose lengths and timed
 * events are given inline. It then drives the scene with posted events, moves of Bob or of
 * objects, button presses and fixed time steps. Results are read back through the current
 * animation name, the ordered list of played sounds, event listeners, achievements and which
 * objects were destroyed or disabled. Runs of 1.1 seconds follow 1-second animations so the next
 * animation has begun, and every test ends by asserting the engine caught no exceptions.
 */
using UnityEngine;
using Xunit;
using L = LevelScene;
using static Objects1Scene;
using static Objects2Scene;
using static Objects3Scene;

public class Objects3StoryTests : GameTest
{
	/// <summary>
	/// Robin waits for "free_robin" before rolling, and the 0.5-second run with the circle still at
	/// x 0 proves he does not move on his own. After the event he rolls left at speed 2 toward the
	/// trigger at x -2, so the shot is expected in about a second and the 2-second limit leaves
	/// slack.
	/// </summary>
	[Fact]
	public void robinHoodRollsOnHisEventAndShootsAtTheTrigger () {
		LevelRobinHood robin = null;
		Engine.Build (() => {
			soundObjects ();
			trigger ("robin_hood_trigger", -2f, 0f);
			Scenes.add ("bow_and_arrow");
			robin = item<LevelRobinHood> ("robin_hood3(Clone)", null, new[] { "free_robin" });
			robin.speed = 2f;
			spine ("graphics", robin.transform).anim ("Robinhood3_shot", 1f, "snd_6", 0.5f).anim ("Robinhood3_final_statics", 1f);
			Scenes.add<CircleCollider2D> ("circle", robin.transform, typeof(Rigidbody2D)).radius = 0.2f;
		});
		Engine.Run (0.5f);
		Assert.Equal (0f, robin.circle.transform.position.x);
		post ("free_robin");
		runUntil (() => anim (robin) == "Robinhood3_shot", 2f);
		// The trigger and the bow object are gone one frame after the shot starts, not within the
		// same call.
		frames ();
		Assert.Null (GameObject.Find ("robin_hood_trigger"));
		Assert.Null (GameObject.Find ("bow_and_arrow"));
		// The shot is 1 second long, so 1.1 seconds later the final statics must be playing;
		// "RH_shoots" is recorded after the snd_6 event halfway through the shot.
		Engine.Run (1.1f);
		Assert.Equal ("Robinhood3_final_statics", anim (robin));
		Assert.Equal (new[] { "animal2_freedom", "RH_shoots" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void robinHoodCatchesTheBagOnItsButtonAndOpensTheDoorOnHisEvent () {
		LevelRobinHoodButton robin = null;
		LevelPhysicsButton button = null;
		Engine.Build (() => {
			soundObjects ();
			trigger ("robin_hood_trigger", -2f, 0f);
			Scenes.add ("bag");
			button = physicsButton ("ButtonBag", null, 10f);
			robin = item<LevelRobinHoodButton> ("robin_hood_button");
			spine ("graphics", robin.transform).anim ("RobinHood3_statics", 1f).anim ("RobinHood3_statics2", 1f)
				.anim ("RobinHood3_catching_bag", 1f, "snd_4", 0.3f, "button_is_turned_on", 0.5f);
		});
		frames ();
		// The listener is attached after the first frame, so it counts only door events raised
		// after setup.
		var open = listen ("open_under_bob_door");
		Assert.Equal ("RobinHood3_statics", anim (robin));
		// Stepping on the bag button switches Robin to the catch within the same call.
		stepOn (button);
		Assert.Equal ("RobinHood3_catching_bag", anim (robin));
		frames ();
		Assert.Null (GameObject.Find ("bag"));
		// The catch raises "button_is_turned_on" at 0.5 seconds, and by 0.6 seconds the door event
		// has fired exactly once.
		Engine.Run (0.6f);
		Assert.Single (open);
		// At 1.1 seconds the 1-second catch is over and Robin returns to his second idle loop, not
		// the first.
		Engine.Run (0.5f);
		Assert.Equal ("RobinHood3_statics2", anim (robin));
		Assert.Contains ("hamster_laughs", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void robinHoodInJailRollsUntilTheRunnerComesThenDrivesOff () {
		LevelRobinHoodInJail robin = null;
		Transform runner = null;
		Engine.Build (() => {
			soundObjects ();
			var jail = Scenes.add ("jail").transform;
			trigger ("robin_hood_trigger", -2f, 0f, jail);
			Scenes.add ("bag");
			robin = item<LevelRobinHoodInJail> ("robin_in_jail", jail);
			robin.speed = 2f;
			robin.gameObject.AddComponent<Rigidbody2D> ().isKinematic = true;
			spine ("graphics", robin.transform).anim ("Robinhood_disappears", 1f, "snd_4", 0.5f).anim ("Robinhood_car", 1f);
			Scenes.add ("circle", robin.transform, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(MeshRenderer));
			runner = Scenes.add ("robin_hood").transform;
			Scenes.add<BoxCollider2D> ("body", runner);
			runner.at (5f, 0f);
		});
		frames ();
		// One frame after the build, speed 2 shows up as a leftward velocity of -2 on the circle's
		// rigidbody.
		Assert.Equal (-2f, robin.circle.velocity.x);
		// Bringing the runner onto the trigger at x -2 stops the roll and starts the disappearing
		// animation.
		moveTo (runner, -2f, 0f);
		Assert.Equal ("Robinhood_disappears", anim (robin));
		// The position is checked to four decimal places, so any change in speed or frame timing
		// before the runner arrives breaks this line.
		Assert.Equal (-1.9729f, robin.transform.localPosition.x);
		// A frame later the jail scene is taken apart: bag and trigger gone, Robin's kinematic
		// Rigidbody2D removed and the circle's renderer hidden.
		frames ();
		Assert.Null (GameObject.Find ("bag"));
		Assert.Null (GameObject.Find ("robin_hood_trigger"));
		Assert.Null (robin.GetComponent<Rigidbody2D> ());
		Assert.False (robin.circle.renderer.enabled);
		Engine.Run (1.1f);
		Assert.Equal ("Robinhood_car", anim (robin));
		// Across the whole scene only one sound is played.
		Assert.Equal (new[] { "RH_car" }, sounds);
		steamWith ("batman");
		post ("physics_button_26_pressed");
		Assert.True (achieved ("Batman_and_Robin"));
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Robin's meeting pose holds until "Open_Door_Robin", which switches to the drop-and-shoot
	/// animation within the same call.
	/// </summary>
	[Fact]
	public void robinHoodMeetingDropsAndShootsWhenTheDoorOpens () {
		LevelRobinHoodMeeting robin = null;
		Engine.Build (() => {
			soundObjects ();
			robin = item<LevelRobinHoodMeeting> ("robin_meeting");
			spine ("graphics", robin.transform).anim ("Robinhood2_statics", 1f).anim ("Robinhood2_final_statics", 1f)
				.anim ("Robinhood2_drop_shot", 1f, "snd_1", 0.2f, "snd_6", 0.7f);
		});
		frames ();
		Assert.Equal ("Robinhood2_statics", anim (robin));
		post ("Open_Door_Robin");
		Assert.Equal ("Robinhood2_drop_shot", anim (robin));
		// The drop-shot has events at 0.2 and 0.7 seconds, so after 0.9 seconds both have passed
		// and three sounds are recorded in order.
		Engine.Run (0.9f);
		Assert.Equal (new[] { "arrow_straw", "RH_talks", "RH_shoots" }, sounds);
		// 0.9 + 0.2 = 1.1 seconds puts the scene past the 1-second drop-shot and into the final
		// idle.
		Engine.Run (0.2f);
		Assert.Equal ("Robinhood2_final_statics", anim (robin));
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Triggers at x 0 and x 5 bracket the money bubble: reaching the first shows it, reaching the
	/// second hides it. Bob starts at x -5, outside both.
	/// </summary>
	[Fact]
	public void hamsterShowsMoneyWhileBobIsBetweenItsTriggersAndLeavesWhenTheDoorOpens () {
		LevelHamsterMeeting hamster = null;
		SkeletonAnimation babl = null;
		Transform bob = null;
		Engine.Build (() => {
			soundObjects ();
			trigger ("hamster_trigger", 0f, 0f);
			trigger ("hamster2_trigger", 5f, 0f);
			babl = spine ("babl_money", null);
			hamster = item<LevelHamsterMeeting> ("hamster");
			spine ("graphics", hamster.transform).anim ("RobinHood2_holds", 1f).anim ("RobinHood2_shot_squats", 1f, "snd_2", 0.5f);
			Scenes.add ("colliders", hamster.transform);
			bob = Objects3Scene.bob (-5f);
		});
		frames ();
		// The bubble's SkeletonAnimation stays disabled until Bob reaches the first trigger.
		Assert.False (babl.enabled);
		moveTo (bob, 0f, 0f);
		Assert.True (babl.enabled);
		Assert.Equal ("RobinHood2_babl_appears", babl.AnimationName);
		// The appear animation gives way to the looping statics after 1.1 seconds; the disappear
		// animation later deactivates the bubble's whole GameObject, not just the component.
		Engine.Run (1.1f);
		Assert.Equal ("RobinHood2_babl_statics", babl.AnimationName);
		moveTo (bob, 5f, 0f);
		Assert.Equal ("RobinHood2_babl_disappear", babl.AnimationName);
		Engine.Run (1.1f);
		Assert.False (babl.gameObject.activeSelf);
		post ("Open_Door_Robin");
		Assert.Equal ("RobinHood2_shot_squats", anim (hamster));
		// After the door event the hamster trigger is removed within 6.7 seconds, while the
		// colliders switch off only between 6.7 and 6.9 seconds.
		Engine.Run (6.7f);
		Assert.Null (GameObject.Find ("hamster_trigger"));
		Assert.True (hamster.transform.FindChild ("colliders").gameObject.activeSelf);
		Engine.Run (0.2f);
		Assert.False (hamster.transform.FindChild ("colliders").gameObject.activeSelf);
		Assert.Equal (new[] { "hamster_hello", "hamster_scared" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void hamsterRobinHoldsTheBagUntilTheButtonBeatsHim () {
		LevelHamsterRobin robin = null;
		BaseUIItem button = null;
		Rigidbody2D bag = null;
		Engine.Build (() => {
			soundObjects ();
			var parent = Scenes.add ("hamster_robin").transform;
			robin = item<LevelHamsterRobin> ("robin", parent);
			spine ("graphics", robin.transform);
			zone (robin.transform);
			button = Objects3Scene.button ("button", parent);
			// The bag is a non-kinematic body at y 5 whose LevelItem points at its own GameObject;
			// pushed down at -10 it falls to Robin, and the catch is seen as the bag turning
			// kinematic.
			bag = rigid ("bag", 0f, 5f, null, false);
			bag.gameObject.AddComponent<LevelItem> ().rigidbodyObject = bag.gameObject;
		});
		frames ();
		bag.velocity = new Vector2 (0f, -10f);
		runUntil (() => bag.isKinematic, 1f);
		Assert.Equal ("RobinHood_jumps", anim (robin));
		// A press while Robin is still jumping is ignored: the animation does not change.
		button.press ();
		Assert.Equal ("RobinHood_jumps", anim (robin));
		Engine.Run (1.1f);
		Assert.Equal ("RobinHood_holds", anim (robin));
		// Once he holds the bag, a second press starts "RobinHood_nut", and a second later
		// "RobinHood_beaten", by which time the bag is back under physics.
		button.press ();
		Assert.Equal ("RobinHood_nut", anim (robin));
		Engine.Run (1.1f);
		Assert.Equal ("RobinHood_beaten", anim (robin));
		Assert.False (bag.isKinematic);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void pirateGreetsBobThenDigsTwiceAndPressesTheButton () {
		LevelPirate pirate = null;
		Transform bob = null;
		Engine.Build (() => {
			soundObjects ();
			trigger ("Trigger", 0f, 0f);
			Scenes.add ("snail_shovel");
			pirate = item<LevelPirate> ("pirate", null, new string[0]);
			spine ("graphics", pirate.transform).anim ("pirate_1_statics2", 1f).anim ("pirate_final_statics", 1f)
				.anim ("pirate_1_digs_a_hole", 1f, "snd_1", 0.3f).anim ("pirate_1_digs_a_hole2", 1f, "snd_3", 0.2f, "on_btn", 0.5f);
			var colliders = Scenes.add ("colliders", pirate.transform).transform;
			Scenes.add ("collider1", colliders);
			Scenes.add ("collider2", colliders);
			// The speech bubble starts inactive and is switched on when Bob reaches the trigger at
			// x 0.
			spine ("babl", pirate.transform).gameObject.SetActive (false);
			bob = Objects3Scene.bob (-5f);
		});
		frames ();
		// The listener and the colliders reference are taken after the first frame, before any
		// digging removes children.
		var onButton = listen ("pirateOnButton");
		var colliders = pirate.transform.FindChild ("colliders");
		moveTo (bob, 0f, 0f);
		Assert.True (pirate.transform.FindChild ("babl").gameObject.activeSelf);
		post ("falling_shovel");
		Assert.Equal ("pirate_1_digs_a_hole", anim (pirate));
		// After the first 1-second dig the pirate idles again, the shovel is gone and the first of
		// his two colliders has been removed.
		Engine.Run (1.1f);
		Assert.Equal ("pirate_1_statics2", anim (pirate));
		Assert.Null (GameObject.Find ("snail_shovel"));
		Assert.Null (colliders.FindChild ("collider1"));
		steamWith ("pirate");
		// The second collider is removed within one frame of "digging_hole2", and by 0.3 seconds
		// the second dig is playing.
		post ("digging_hole2");
		frames ();
		Assert.Null (colliders.FindChild ("collider2"));
		Engine.Run (0.3f);
		Assert.Equal ("pirate_1_digs_a_hole2", anim (pirate));
		// During the second dig, whose events include "on_btn" at 0.5 seconds, "pirateOnButton" is
		// raised exactly once; at 1.1 seconds the pirate is in his final pose with the achievement
		// set.
		Engine.Run (1.1f);
		Assert.Single (onButton);
		Assert.True (achieved ("Help_To_Pirate"));
		Assert.Equal ("pirate_final_statics", anim (pirate));
		Assert.Equal (new[] { "pirate_hi", "shovel_drop", "pirate_chest", "ButtonGround_On" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// The same LevelPirate class, set to pirate_on_boat, drives a boat instead of greeting Bob.
	/// </summary>
	[Fact]
	public void pirateBoatDriftsLeftToTheEndTriggerAndGoesAshore () {
		LevelPirate boat = null;
		Engine.Build (() => {
			soundObjects ();
			trigger ("end_trigger", -2f, 0f);
			boat = item<LevelPirate> ("boat");
			boat.Type = LevelPirate.TypePirate.pirate_on_boat;
			boat.gameObject.AddComponent<Rigidbody2D> ();
			spine ("graphics", boat.transform);
			Scenes.add ("c", Scenes.add ("colliders", boat.transform).transform, typeof(BoxCollider2D));
		});
		frames ();
		// The boat moves left at 0.8, so reaching the end trigger at x -2 takes about 2.5 seconds,
		// inside the 3-second limit.
		Assert.Equal (-0.8f, boat.rigidbody2D.velocity.x);
		runUntil (() => anim (boat) == "pirate_boat_ashore", 3f);
		// Zeroing the velocity and seeing it stay zero a frame later shows the boat no longer
		// pushes itself once ashore.
		boat.rigidbody2D.velocity = Vector2.zero;
		frames ();
		Assert.Equal (Vector2.zero, boat.rigidbody2D.velocity);
		Engine.Run (1.1f);
		Assert.Equal ("pirate_boat_final_statics", anim (boat));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void partySnailsGoEachOnItsOwnButton () {
		LevelPartyObject party = null;
		var buttons = new LevelPhysicsButton[3];
		var names = new[] { "snail_1", "snail_2", "snail_punk" };
		Engine.Build (() => {
			soundObjects ();
			party = item<LevelPartyObject> ("party");
			// Each snail gets its own button, at x 0, 10 and 20 (10 × i).
			for (var i = 0; i < 3; i++) {
				var snail = Scenes.add (names[i], party.transform).transform;
				spine ("graphics", snail);
				Scenes.add ("c", Scenes.add ("colliders", snail).transform);
				buttons[i] = physicsButton (names[i] + "_button", party.transform, 10f * i);
			}
		});
		frames ();
		System.Func<int, Transform> snail = i => party.transform.FindChild (names[i]);
		// Stepping on the middle button animates only snail 1 and disables its first collider,
		// while snail 0 still has no animation.
		stepOn (buttons[1]);
		Assert.Equal ("club_disappears", anim (snail (1)));
		Assert.False (snail (1).FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		Assert.Null (anim (snail (0)));
		Engine.Run (1.1f);
		Assert.Equal ("club_fixated finally", anim (snail (1)));
		// The other two snails react differently: snail 0 plays "club_statics_disappears", while
		// snail 2 plays the same "club_disappears" as snail 1.
		stepOn (buttons[0]);
		stepOn (buttons[2]);
		Assert.Equal (new[] { "club_statics_disappears", "club_disappears" }, new[] { anim (snail (0)), anim (snail (2)) });
		Assert.Contains ("Snail_Fail1", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void mouseKingHoldsBobUntilTheNutcrackerKillsHim () {
		LevelMouseKing king = null;
		LevelMouseKingsKiller killer = null;
		LevelPhysicsButton kingButton = null;
		BaseUIItem killerButton = null;
		// Unlike most tests here, this one loads a level and works with its own Bob through L.bob,
		// with bobBeginOnEnter turned off.
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			king = item<LevelMouseKing> ("Mouse King", c);
			spine ("graphics", king.transform, "king_rat_appears");
			Scenes.add ("c", Scenes.add ("colliders", king.transform).transform, typeof(BoxCollider2D));
			king.at (10f, 0f);
			kingButton = physicsButton ("Mouse King Button", c, 20f);
			killer = item<LevelMouseKingsKiller> ("nutcracker", c);
			killer.gameObject.AddComponent<Rigidbody2D> ();
			spine ("graphics", killer.transform);
			Scenes.add ("circle", killer.transform, typeof(Rigidbody2D));
			zone (killer.transform);
			killer.at (15f, 0f);
			killerButton = button ("Mouse Kings Killer Button", c);
		});
		// Before its button the king's graphics are inactive, and stepping on the button at x 20
		// activates them.
		Engine.Run (0.6f);
		Assert.False (king.graphics ().gameObject.activeSelf);
		stepOn (kingButton);
		Assert.True (king.graphics ().gameObject.activeSelf);
		// 0.2 seconds after the press Bob is kinematic, held by the king, and after another second
		// the king is in his holding loop.
		Engine.Run (0.2f);
		Assert.True (L.bob.rigidbody2D.isKinematic);
		Engine.Run (1f);
		Assert.Equal ("king_rat_holds", anim (king));
		Assert.True (killer.rigidbody2D.isKinematic);
		// The nutcracker stays kinematic until its UI button, and then its circle spins at an
		// angular velocity of 100.
		killerButton.press ();
		frames ();
		Assert.False (killer.rigidbody2D.isKinematic);
		Assert.Equal (100f, killer.circle.angularVelocity);
		// Reaching the king at x 10 starts the attack, and the spin stops on the next frame.
		moveTo (killer, 10f, 0f);
		Assert.Equal ("nutcracker_attacks", anim (killer));
		frames ();
		Assert.Equal (0f, killer.circle.angularVelocity);
		// The king disappears 0.3 seconds into the attack, but Bob stays held for up to another
		// 0.5 seconds before his body is released.
		Engine.Run (0.3f);
		Assert.Equal ("king_rat_disappears", anim (king));
		Assert.True (L.bob.rigidbody2D.isKinematic);
		Engine.Run (0.5f);
		Assert.False (L.bob.rigidbody2D.isKinematic);
		Engine.Run (0.3f);
		Assert.Equal ("nutcracker_fixatedfinal", anim (killer));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void firstIslandWakesTheFrogOnceTheButtonIsDownAndMakesItCryAtTheExit () {
		LevelFrog frog = null;
		LevelPhysicsButton button = null;
		SkeletonAnimation arrows = null;
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			frog = Objects3Scene.frog (c, -6f);
			frog.isSleep = true;
			arrows = spine ("graphics", Scenes.add ("arrows", c).transform);
			trigger ("Trigger", -3f, 0f, c);
			button = physicsButton ("Button Door Next To Exit", c, 20f);
			spine ("graphics", item<LevelFirstIsland> ("first_island", c).transform);
		});
		Engine.Run (0.6f);
		L.click (L.reverseButton);
		Assert.Equal ("sleeps", anim (frog));
		// Visiting the trigger at x -3 while the door button is up does nothing, so the arrows
		// have no animation yet.
		L.moveBob (-3f);
		Assert.Null (arrows.AnimationName);
		L.moveBob (1f);
		// With the button down, the same visit fires the arrows and wakes the frog, which sits on
		// the ground.
		stepOn (button);
		L.moveBob (-3f);
		Assert.Equal ("fly", arrows.AnimationName);
		Assert.Equal ("sitting_on_the_ground", anim (frog));
		Engine.Run (0.9f);
		Assert.Contains ("Spear_Impact", sounds);
		// Leaving and returning to the trigger does not fire again, so "Spear_Impact" is still
		// recorded only once.
		L.moveBob (1f);
		L.moveBob (-3f);
		Engine.Run (0.9f);
		Assert.Single (sounds.FindAll (s => s == "Spear_Impact"));
		// Walking Bob 0.8 past the exit makes the frog start crying within 3 seconds, with its
		// body set kinematic.
		L.moveBob (L.exit.transform.position.x + 0.8f);
		runUntil (() => anim (frog) == "transition_to_cry", 3f);
		Assert.True (frog.rigidbody2D.isKinematic);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void willsonFallsOnTheFrogWhichPlaysFootball () {
		LevelFrog frog = null;
		LevelWillson willson = null;
		Engine.Build (() => {
			soundObjects ();
			frog = Objects3Scene.frog (Scenes.add ("level").transform, 0f);
			frog.isFootbal = true;
			willson = item<LevelWillson> ("willson", null, new string[0]);
		});
		frames ();
		steamWith ("ball");
		// The frog at x 0 is in football mode, and one frame after "willson_above_frog" Wilson is
		// destroyed and the frog starts its transition.
		post ("willson_above_frog");
		frames ();
		// Unity's overloaded == reports a destroyed object as null while the C# reference is still
		// set, so Assert.True with == is used instead of Assert.Null.
		Assert.True (willson == null);
		Assert.Equal ("transition_in_playing_football", anim (frog));
		Assert.True (frog.rigidbody2D.isKinematic);
		Engine.Run (1.1f);
		Assert.Equal ("playing_football", anim (frog));
		// The achievement is asserted only 1.6 seconds after the event, once the football loop is
		// playing.
		Engine.Run (0.5f);
		Assert.True (achieved ("Frog_Football"));
		Assert.Contains ("animal3_freedom", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void skeletonGeneratorOpensOnceOnItsButton () {
		LeveSkeletonGenerator gen = null;
		LevelPhysicsButton button = null;
		Engine.Build (() => {
			soundObjects ();
			button = physicsButton ("Skeleton Generator Button", null, 5f);
			gen = item<LeveSkeletonGenerator> ("skeleton_generator");
			spine ("graphics", gen.transform, "close");
		});
		frames ();
		Assert.Equal (0f, gen.graphics ().timeScale);
		stepOn (button);
		Assert.Equal ("open", anim (gen));
		Assert.Equal (1f, gen.graphics ().timeScale);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void draculaAppearsKicksBobBackAndLeavesForTheGarlic () {
		LevelDracula dracula = null;
		Transform bob = null;
		Rigidbody2D garlic = null;
		Engine.Build (() => {
			soundObjects ();
			dracula = item<LevelDracula> ("dracula");
			spine ("graphics", dracula.transform);
			zone (dracula.transform);
			zone (dracula.transform, "appears_trigger").transform.position = new Vector3 (-4f, 0f, 0f);
			garlic = rigid ("Garlic", 10f, 0f, null, false);
			bob = Objects3Scene.bob (-10f);
		});
		frames ();
		// Dracula's graphics stay inactive until Bob reaches the appears trigger at x -4.
		Assert.False (dracula.graphics ().gameObject.activeSelf);
		moveTo (bob, -4f, 0f);
		Assert.Equal ("appears", anim (dracula));
		Engine.Run (1.1f);
		Assert.Equal ("static", anim (dracula));
		// With the devil Steam state set, Bob reaching Dracula's zone at x 0 plays "do_not_let"
		// and grants the achievement within the same call.
		steamWith ("devil");
		moveTo (bob, 0f, 0f);
		Assert.Equal ("do_not_let", anim (dracula));
		Assert.True (achieved ("Defeat_Dracula"));
		// 0.35 seconds later Bob has been kicked up and back to (-5, 3), and the test clears that
		// velocity so the following moves are not carried off.
		Engine.Run (0.35f);
		Assert.Equal (new Vector2 (-5f, 3f), bob.rigidbody2D.velocity);
		bob.rigidbody2D.velocity = Vector2.zero;
		moveTo (bob, -10f, 0f);
		// Garlic arriving while Bob is away sends Dracula off: "disappears", z moved to -10 and
		// the garlic held kinematic, then released within 2.1 seconds.
		moveTo (garlic, 0f, 0f);
		Assert.Equal ("disappears", anim (dracula));
		Assert.Equal (-10f, dracula.transform.localPosition.z);
		Assert.True (garlic.isKinematic);
		Engine.Run (2.1f);
		Assert.False (garlic.isKinematic);
		Assert.Equal (new[] { "Dracula_Kick", "Dracula_Away" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void guardPushesBobBackUntilTheTicketThenLetsHimPass () {
		LevelGuard guard = null;
		Transform bob = null;
		Rigidbody2D ticket = null;
		Engine.Build (() => {
			soundObjects ();
			guard = item<LevelGuard> ("guard");
			spine ("graphics", guard.transform);
			zone (guard.transform);
			ticket = rigid ("ticket", 10f, 0f, null, false);
			bob = Objects3Scene.bob (-10f);
		});
		frames ();
		// This is the same kick as Dracula's: Bob without a ticket is pushed back to (-5, 3) 0.35
		// seconds after entering the zone.
		moveTo (bob, 0f, 0f);
		Assert.Equal ("security_noskipsbob", anim (guard));
		Engine.Run (0.35f);
		Assert.Equal (new Vector2 (-5f, 3f), bob.rigidbody2D.velocity);
		bob.rigidbody2D.velocity = Vector2.zero;
		moveTo (bob, -10f, 0f);
		steamWith ("elvis");
		// The ticket reaching the guard is held kinematic and lets Bob pass. After the 1-second
		// animation the ticket is reparented under Bob, with its Rigidbody2D and its collider
		// removed.
		moveTo (ticket, 0f, 0f);
		Assert.Equal ("security_skipsbob", anim (guard));
		Assert.True (ticket.isKinematic);
		Assert.True (achieved ("Sequrity_Level"));
		Engine.Run (1.1f);
		Assert.Equal (bob, ticket.transform.parent);
		Assert.Null (ticket.GetComponent<Rigidbody2D> ());
		Assert.Null (ticket.transform.FindChild ("colliders").FindChild ("c"));
		Assert.Equal (new[] { "Face_punch_01", "SndSecirity2" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}
}
