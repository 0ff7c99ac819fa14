/*
 * Drives the boss objects through their fights: the eagle, the grinch, the kvaker cast, the
 * rocket, the kvaker boss and the dragon. Each fact builds a small scene with Engine.Build or
 * L.load. It then advances it by posting events, running Engine.Run for set times, pressing
 * buttons or moving Bob. After each step it checks animation names, counts of listened events, the
 * sounds list and that Engine.Exceptions stayed empty. The helpers bobAt and waspWave serve only
 * the dragon fact. bobAt lines Bob up with a head's trigger, and waspWave builds the hidden
 * bumblebee waves that the dragon brings out between rounds.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using L = LevelScene;
using static Objects1Scene;
using static Objects2Scene;
using static Objects3Scene;

public class Objects3BossTests : GameTest
{
	[Fact]
	public void eagleIsShotDownThrowsItsStoneAndTheLogWormPressesTheButtonTwice () {
		LevelEagleBoss eagle = null;
		LevelEagleLog log = null;
		LevelPhysicsButton button = null;
		Transform bob = null;
		GameObject rock = null;
		Engine.Build (() => {
			soundObjects ();
			button = physicsButton ("Physics Button For Rock", null, 10f);
			trigger ("Trigger Drop Rock", -3f, 0f);
			rock = Scenes.add ("Rock for Bird");
			eagle = item<LevelEagleBoss> ("eagle", null, new string[0]);
			// The 0.5 given with "replacement_stones" matches the Engine.Run(0.5f) that follows
			// the throw, after which the rock is expected to be active.
			spine ("graphics", eagle.transform).anim ("shot_down", 1f).anim ("after_shot_down", 1f).anim ("throws_a_stone", 1f, "replacement_stones", 0.5f);
			log = item<LevelEagleLog> ("log", null, new string[0]);
			spine ("graphics", log.transform).anim ("worm_static", 1f).anim ("worm on stage", 1f).anim ("worm_crawls", 1f)
				.anim ("breaks_the_beam", 1f, "button_is_activated", 0.3f, "off_button", 0.6f);
			bob = Objects3Scene.bob (-8f);
		});
		frames ();
		Assert.Equal ("worm_static", anim (log));
		// The listener is registered before the button is stepped on, so it counts only the
		// presses the worm makes later.
		var pressed = listen ("physics_button_189_pressed");
		stepOn (button);
		Assert.Equal ("shot_down", anim (eagle));
		// 1.1 seconds is just longer than the 1-second "shot_down" entry, so the eagle must have
		// moved on to "after_shot_down".
		Engine.Run (1.1f);
		Assert.Equal ("after_shot_down", anim (eagle));
		// (-3, 0) is the position given to "Trigger Drop Rock", so this move is what starts the
		// stone throw.
		moveTo (bob, -3f, 0f);
		Assert.Equal ("throws_a_stone", anim (eagle));
		Assert.False (rock.activeSelf);
		Engine.Run (0.5f);
		Assert.True (rock.activeSelf);

		post ("show_worm");
		Engine.Run (1.1f);
		Assert.Equal ("worm_crawls", anim (log));
		post ("end_anim_evnt");
		Assert.Equal ("breaks_the_beam", anim (log));
		// 0.7 seconds passes both event times listed for "breaks_the_beam" (0.3 and 0.6), and
		// exactly two presses are expected.
		Engine.Run (0.7f);
		Assert.Equal (2, pressed.Count);
		post ("level_completed");
		frames ();
		// Unity's overloaded equality makes destroyed objects compare equal to null, so this
		// checks that "level_completed" removed both bosses.
		Assert.True (eagle == null && log == null);
		// The order of this list is checked as well as its contents.
		Assert.Equal (new[] { "giant_bird_punch", "ButtonGround_On", "cater_appears", "tree_breaks", "giant_bird_flap" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void grinchGreetsShowsItsWavesInTurnAndCriesWhenBeatenOnTheLast () {
		LevelGrinchBoss grinch = null;
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			// grinchArena builds the arena under the level container, and the grinch's parent
			// holds the "door" looked up below.
			grinch = grinchArena (c);
		});
		var door = grinch.transform.parent.FindChild ("door").GetComponent<LevelTiledDoorSwitch> ();
		// These local lookups go by name each time they are called, so they see objects as they
		// are at that moment.
		LevelPhysicsButton button (int i_in) => GameObject.Find ("Grinch Button " + i_in).GetComponent<LevelPhysicsButton> ();
		GameObject wave (int i_in) => L.container.FindChild ("wave_" + i_in).gameObject;
		bool bee (string name_in) => L.container.FindChild ("Bumblebee " + name_in).gameObject.activeSelf;
		Assert.Equal ("Grinch_greeting", anim (grinch));
		Assert.False (wave (1).activeSelf);
		Engine.Run (1.1f);
		Assert.Equal ("Grinch_sitting", anim (grinch));
		Assert.True (wave (1).activeSelf);
		Assert.False (wave (3).activeSelf);
		// Bob is still dynamic during the first round; the kinematic check after the next move
		// shows the change.
		Assert.False (L.bob.rigidbody2D.isKinematic);
		Engine.Run (2f);
		// Three seconds after the start the door is open, yet neither bumblebee is active during
		// the first wave.
		Assert.True (door.isOpened);
		Assert.False (bee ("One") || bee ("Two"));
		stepOn (button (1));
		Assert.Equal ("Grinch_beat", anim (grinch));

		// Moving Bob to x 40 starts round two: the grinch greets again and Bob turns kinematic.
		L.moveBob (40f);
		Assert.Equal ("Grinch_greeting", anim (grinch));
		Assert.True (L.bob.rigidbody2D.isKinematic);
		Engine.Run (1.1f);
		Assert.True (wave (2).activeSelf);
		Engine.Run (2f);
		Assert.True (bee ("One"));
		stepOn (button (2));
		Assert.Equal ("Grinch_beat", anim (grinch));

		// Moving Bob to x 50 starts round three. Portal "second" must be inactive, "first" must be
		// connected straight to "third", and bee One must have gone.
		L.moveBob (50f);
		var portals = GameObject.Find ("portal_container").transform;
		Assert.False (portals.FindChild ("second").gameObject.activeSelf);
		Assert.Same (portals.FindChild ("third").GetComponent<LevelPortal> (), portals.FindChild ("first").GetComponent<LevelPortal> ().connectedPortal);
		Assert.False (bee ("One"));
		Engine.Run (1.1f);
		Assert.True (wave (3).activeSelf);
		Engine.Run (2f);
		Assert.True (bee ("Two"));
		stepOn (button (3));
		// Only the last button gives "Grinch_beatfinal"; the two before it gave "Grinch_beat".
		Assert.Equal ("Grinch_beatfinal", anim (grinch));
		Engine.Run (1.1f);
		Assert.Equal ("Grinch_crying", anim (grinch));
		Engine.Run (1f);
		Assert.Equal ("Grinch_crying_fixated", anim (grinch));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void kvakerCastPlaysOnEachWaveEventThenFreezes () {
		LevelKvakerCastFireballs cast = null;
		Engine.Build (() => {
			soundObjects ();
			cast = item<LevelKvakerCastFireballs> ("cast", null, new[] { "wave_1", "wave_2", "wave_3" });
			spine ("graphics", cast.transform);
		});
		frames ();
		// The cast stays hidden until one of its wave events arrives.
		Assert.False (cast.graphics ().enabled);
		post ("wave_2");
		Assert.True (cast.graphics ().enabled);
		Assert.Equal ("cast_fireball", anim (cast));
		// The graphics must be hidden again after 1.1 seconds, so the cast shows only while its
		// animation plays.
		Engine.Run (1.1f);
		Assert.False (cast.graphics ().enabled);
		post ("wave_3");
		Assert.True (cast.graphics ().enabled);
		// The sounds of both posted waves are checked together and in order.
		Assert.Equal (new[] { "Kvaker_Coming", "Kvaker_Attacking", "Kvaker_Coming" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void rocketShowsItsShadowFallsLaunchesFromTheGroundAndLeavesThroughTheSky () {
		LevelRocketForKvaker rocket = null;
		Engine.Build (() => {
			soundObjects ();
			// The ground strip at y -0.5 and the sky strip at y 12 are what the rocket lands on
			// and leaves through.
			strip ("ground", -0.5f);
			strip ("sky_top", 12f, "sky", true);
			var root = faller<LevelRocketForKvaker> ("fireworks", "Rocket", null, "start_rocket", "destroy_rocket");
			rocket = root.transform.FindChild ("Rocket").GetComponent<LevelRocketForKvaker> ();
			// The rocket starts at (2, 7.5) inside its root, and the root is activated only after
			// this placement.
			rocket.transform.position = new Vector3 (2f, 7.5f, 0f);
			root.SetActive (true);
		});
		frames ();
		// The listener is made before "start_rocket" so that it catches the later
		// "destroy_rocket".
		var destroyed = listen ("destroy_rocket");
		var shadow = rocket.transform.parent.FindChild ("shadow").gameObject;
		Assert.False (shadow.activeSelf);
		post ("start_rocket");
		// After 1.5 seconds the shadow is up but the rocket is still kinematic; the fall starts
		// only after 0.6 seconds more.
		Engine.Run (1.5f);
		Assert.True (shadow.activeSelf);
		Assert.True (rocket.rigidbody2D.isKinematic);
		Engine.Run (0.6f);
		fall<LevelRocketForKvaker> ();
		runUntil (() => anim (rocket) == "flame", 1f);
		Assert.True (rocket.rigidbody2D.isKinematic);
		Engine.Run (1.1f);
		Assert.Equal ("fly", anim (rocket));
		// The flight is checked as a fixed upward velocity of exactly 7, with no sideways part.
		Assert.Equal (new Vector2 (0f, 7f), rocket.rigidbody2D.velocity);
		// It flies up by itself and leaves through the sky.
		runUntil (() => destroyed.Count > 0, 2f);
		Assert.Single (destroyed);
		// No boss is in this scene, so the event sender must report toBoss as false.
		Assert.False ((destroyed[0] as LevelRocketForKvaker).toBoss);
		frames ();
		// The whole "fireworks" root, not just the rocket, must be gone.
		Assert.Null (GameObject.Find ("fireworks"));
		Assert.Equal (new[] { "Shadow_Show", "Rocket_Fall_Down", "Stop_Rocket_Fall_Down", "Rocket_Launch" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void kvakerAttacksWithFireballsOnAllButOneLaneAndDiesOfTheRocketTheBossIsMovedOver () {
		LevelKvakerBoss boss = null;
		LevelWaveKvakerGenerator waves = null;
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			strip ("ground", -0.5f);
			strip ("sky_top", 12f, "sky", true);
			// The generator gets its fireball and rocket prefabs through fields, and it uses its
			// Waypoint list as lanes.
			waves = Scenes.add<LevelWaveKvakerGenerator> ("waves", c);
			waves.fireball = faller<LevelFireballWithShadow> ("kvaker_fireball", "goFireball", c, "start_fireballs");
			waves.fireworks = faller<LevelRocketForKvaker> ("fireworks", "Rocket", c, "start_rocket", "destroy_rocket");
			boss = item<LevelKvakerBoss> ("boss_kvaker", c);
			// A single life means one rocket hit must kill the boss.
			boss.Live = 1;
			boss.gameObject.AddComponent<Rigidbody2D> ();
			spine ("graphics", boss.transform);
			zone (boss.transform);
			boss.at (0f, 5f);
		});
		var lanes = waves.Waypoint;
		// Bob starts in lane 2, one lane left of the boss.
		L.moveBob (lanes[2]);
		var fireballs = listen ("start_fireballs");
		var rockets = listen ("start_rocket");
		var died = listen ("trigger_139_bob_enter");
		// The lanes are 1.16 apart starting at 0.8: for example 0.8 + 5 × 1.16 = 6.6 for lane 5.
		Assert.Equal (new[] { 0.8f, 1.96f, 3.12f, 4.28f, 5.44f, 6.6f }, lanes.Select (x => (float)System.Math.Round (x, 2)));
		// The boss starts over lane 3.
		Assert.Equal (lanes[3], boss.transform.position.x);
		Assert.False (boss.graphics ().enabled);
		Engine.Run (1.1f);
		Assert.Equal ("greeting", anim (boss));
		Engine.Run (1f);
		Assert.Equal ("sitting_after_attack_3", anim (boss));
		Engine.Run (2f);
		Assert.Equal ("attack_3", anim (boss));
		var balls = Object.FindObjectsOfType<LevelFireballWithShadow> ().Select (f => lanes.IndexOf (f.transform.position.x)).OrderBy (i => i);
		// The free lane depends on which way Bob faces: lane 0 when flipped, lane 4 otherwise.
		// Every other lane of the six gets a fireball.
		var free = L.bob.isFlipped ? 0 : 4;
		Assert.Equal (Enumerable.Range (0, 6).Where (i => i != free), balls);
		// Bob is moved into the free lane so the attack cannot hit him. The single
		// "start_fireballs" shows that only one attack wave started.
		L.moveBob (lanes[free]);
		Engine.Run (0.2f);
		Assert.Single (fireballs);

		post ("button_right_pressed");
		// One right press moves the boss from lane 3 to lane 4; the wait lasts until both its
		// index and its x agree.
		runUntil (() => boss.GetPos == 4 && boss.transform.position.x == lanes[4], 1f);
		Engine.Run (5f);
		fall<LevelFireballWithShadow> ();
		runUntil (() => rockets.Count == 1, 3f);
		var rocket = Object.FindObjectOfType<LevelRocketForKvaker> ();
		var lane = lanes.IndexOf (rocket.transform.position.x);
		Assert.NotEqual (free, lane);
		// This loop sends one press per step and ends only if each post changes GetPos at once.
		while (boss.GetPos != lane) {
			post (boss.GetPos < lane ? "button_right_pressed" : "button_left_pressed");
		}
		runUntil (() => boss.transform.position.x == lanes[lane], 2f);
		Engine.Run (2.1f);
		fall<LevelRocketForKvaker> ();
		runUntil (() => anim (rocket) == "fly", 3f);
		// Moving the rocket to the boss's lane at y 5, the boss's height, is the hit that takes
		// Live from 1 to 0.
		moveTo (rocket, lanes[lane], 5f);
		Assert.Equal (0, boss.Live);
		Assert.Equal ("death_transition", anim (boss));
		Engine.Run (1.1f);
		Assert.Equal ("death_fixated", anim (boss));
		Assert.Single (died);
		// The count is still one, so no second fireball attack started during the rocket phase.
		Assert.Single (fireballs);
		Assert.Empty (Engine.Exceptions);
	}

	// Puts Bob's sensor at (0, y), in the dragon zone trigger there.
	static void bobAt (float y_in) {
		// The sensor's world position is read first, so that Bob can be shifted by the difference.
		// For example, a sensor at (1.5, 2) with y_in 3 shifts Bob by (-1.5, 1).
		var s = L.bob.transform.FindChild ("sensor").position;
		L.bob.transform.position += new Vector3 (-s.x, y_in - s.y, 0f);
		Engine.Frame (0.02f);
	}

	// A wasp wave beside the dragon, inactive: one bumblebee that leaves at the end of its (standing) path.
	static void waspWave (string name_in, Transform parent_in) {
		// The hierarchy is name_in > "bees" > "path" with two points, plus the bumblebee inside
		// "bees".
		var group = Scenes.add ("bees", Scenes.add (name_in, parent_in).transform).transform;
		var path = Scenes.add ("path", group).transform;
		Scenes.add ("0", path);
		Scenes.add ("1", path);
		var bee = item<LevelBumblebee> ("bumblebee(Clone)", group);
		bee.toRemoveOnEndPath = true;
		bee.speed = 1f;
		spine ("graphics", bee.transform);
		zone (bee.transform);
		// The Rigidbody2D on "colliders" gives the bee's collider a body of its own.
		bee.transform.FindChild ("colliders").gameObject.AddComponent<Rigidbody2D> ();
		// at() returns the group, and its parent is the named wave object. Deactivating that
		// parent keeps the whole wave hidden until the dragon activates it.
		group.at (5f, 8f).parent.gameObject.SetActive (false);
	}

	[Fact]
	public void dragonLosesARoundToEachFireballTheMirrorSendsBackAndTheLastCompletesTheLevel () {
		LevelDragonBoss dragon = null;
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			Scenes.add ("fireballs: off", c);
			var arena = Scenes.add ("dragon_arena", c).transform;
			dragon = item<LevelDragonBoss> ("Dragon", arena);
			dragon.attackDelay = 1f;
			// Setting attackDelay, mirror speed and delays this small, with one attack before each
			// mirror, keeps each round short enough for the runUntil limits below.
			dragon.numOfAttacksBeforeMirrorOne = dragon.numOfAttacksBeforeMirrorThree = 1;
			dragon.mirrorMovingSpeed = 100f;
			dragon.delayAfterMirrorShowed = dragon.waspAttackDelay = 0.1f;
			spine ("graphics", dragon.transform);
			var heads = Scenes.add ("Fireball Generation Points", dragon.transform).transform;
			var colliders = Scenes.add ("colliders", dragon.transform).transform;
			// Index i pairs the three heights with the three heads and zones: top at y 5, middle
			// at y 3, bottom at y 1. Each gets a generation point at x 8, a head collider at x 10,
			// a trigger at x 0 and a mirror point at x 2.
			var y = new[] { 5f, 3f, 1f };
			var head = new[] { "top", "average", "nether" };
			var zone = new[] { "Top", "Middle", "Bottom" };
			for (var i = 0; i < 3; i++) {
				Scenes.add (head[i], heads).transform.position = new Vector3 (8f, y[i], 0f);
				Scenes.add<BoxCollider2D> (head[i], colliders).transform.position = new Vector3 (10f, y[i], 0f);
				trigger ("Dragon Trigger " + zone[i], 0f, y[i], c);
				Scenes.add ("Mirror Point " + zone[i], c).transform.position = new Vector3 (2f, y[i], 0f);
			}
			Scenes.add<BoxCollider2D> ("c", Scenes.add ("colliders", Scenes.add ("mirror", c).transform).transform);
			waspWave ("Wasps Wave One", arena);
			waspWave ("Wasps Wave Two", arena);
		});
		var attacked = listen ("dragon_attacked");
		var completed = listen ("level_completed");
		var mirror = L.container.FindChild ("mirror");
		var look = dragon.graphics ();
		// y 3 puts Bob in the middle trigger.
		bobAt (3f);
		Engine.Run (3.1f);
		Assert.Equal ("attacks_top", look.AnimationName);
		Assert.NotNull (GameObject.Find ("Fireball"));
		runUntil (() => mirror.gameObject.activeSelf, 8f);
		// The mirror must settle on "Mirror Point Middle" at (2, 3), the row Bob stands in.
		runUntil (() => mirror.position == new Vector3 (2f, 3f, 0f), 1f);
		runUntil (() => attacked.Count == 1, 12f);
		Assert.Equal ("retreats", look.AnimationName);
		// The reflected fireball broke the middle head, and the skin names the broken heads.
		Assert.Equal ("broken_average", look.skeleton.Skin.Name);
		frames ();
		Assert.Null (GameObject.Find ("Fireball"));
		runUntil (() => look.AnimationName == "bumblebee_flight", 2f);
		runUntil (() => look.AnimationName == "returns_to_scene", 2f);
		// After the first round "Wasps Wave One" has been destroyed, not just hidden.
		Assert.Null (GameObject.Find ("Wasps Wave One"));

		// Bob moves to the top row for round two, then to the bottom row for round three. Each hit
		// adds a broken head to the skin.
		bobAt (5f);
		runUntil (() => attacked.Count == 2, 30f);
		Assert.Equal ("broken_top_&_average", look.skeleton.Skin.Name);
		bobAt (1f);
		runUntil (() => attacked.Count == 3, 40f);
		Assert.Equal ("disappears_beaten", look.AnimationName);
		Assert.Equal ("broken_all", look.skeleton.Skin.Name);
		// "level_completed" comes some time after the "disappears_beaten" animation, not at the
		// third hit.
		Assert.Empty (completed);
		runUntil (() => completed.Count == 1, 8f);
		Assert.Contains ("Dragon_Death", sounds);
		Assert.Empty (Engine.Exceptions);
	}
}
