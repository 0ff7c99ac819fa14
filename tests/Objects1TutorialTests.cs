/*
 * Plays the first tutorial levels and the lizard's first meeting, and asserts Bob's skins and
 * animations, prop animations, posted events and sounds. Each test builds its objects inside the
 * callback passed to load, before any frame runs. Each test listens for an event only after the
 * steps whose events it should not count. The two helpers read a named object's spine animation
 * and place a zoned trigger on the x axis. Every test ends by requiring that the engine recorded
 * no exceptions.
 */
using System;
using UnityEngine;
using Xunit;
using L = LevelScene;
using O = Objects1Scene;

public class Objects1TutorialTests : GameTest
{
	/// <summary>
	/// GameObject.Find returns only active objects, so this reads the graphics child of an active
	/// object. A missing object or child makes the chained calls throw a NullReferenceException
	/// rather than return null.
	/// </summary>
	static string anim (string object_in) {
		return GameObject.Find (object_in).transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ().AnimationName;
	}

	/// <summary>
	/// Creates the trigger under the given level transform, moves it to (x, 0, 0) and gives it a
	/// zone. The trigger is returned so callers can reach it later.
	/// </summary>
	static LevelTrigger trigger (Transform level_in, string name_in, float x_in) {
		var t = O.item<LevelTrigger> (name_in, level_in);
		t.transform.position = new Vector3 (x_in, 0f, 0f);
		O.zone (t.transform);
		return t;
	}

	[Fact]
	public void levelTutorialOneStartsBobInPajamasAndShowsTheBirdForThePlate () {
		// A non-default skin is stored first, and the end of the test expects it to read default
		// after the screen door opens.
		SavesManager.getI.setCurrentSkin ("ball");
		Collider2D plate = null;
		L.load (0, 1, c => {
			// Bob neither begins on entering nor moves, so the only contact with the bird trigger
			// comes from the plate the test moves.
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			L.bob.isStopped = true;
			O.spine ("graphics", O.child ("tv_anim", c).transform, "turns_on");
			O.spine ("graphics", O.child ("fly_bird2", c).transform);
			trigger (c, "bird_trigger", -3f);
			plate = O.body ("plate", new Vector3 (-6f, 0f, 0f), "main", c);
			O.child ("tutorial", c, typeof(LevelTutorialOne));
		});
		Assert.Equal ("pajamas", L.bob.specialSkin);
		Assert.Equal ("in_sink_statics", L.bob.bob.AnimationName);
		// Find skips inactive objects, so null here means the bird starts hidden.
		Assert.Null (GameObject.Find ("fly_bird2"));
		Engine.Run (1.1f);
		Assert.Equal ("working", anim ("tv_anim"));

		// The returned collider sits two levels below its root, so the root is moved onto the bird
		// trigger at x -3.
		O.moveTo (plate.transform.parent.parent, -3f, 0f);
		Assert.Equal ("flying", anim ("fly_bird2"));
		Assert.Contains ("bird", O.sounds);
		Engine.Run (1.1f);
		Assert.Equal ("sits", anim ("fly_bird2"));

		// Opening the screen door is expected to reset the stored skin to default, clear the
		// pajamas and set Bob going.
		NotificationCenter.getI.postNotification ("Open_Screen_Door");
		Assert.Equal ("default", SavesManager.getI.getCurrentSkin ());
		Assert.Equal ("", L.bob.specialSkin);
		Assert.Equal ("go", L.bob.bob.AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelTutorialTwoOpensTheTutorialShopForBobAndCompletesTheLevelAfterIt () {
		L.load (0, 2, c => {
			var t = O.child ("shop_trigger", c, typeof(ColliderExtension), typeof(LevelTutorialTwo)).AddComponent<BoxCollider2D> ();
			t.isTrigger = true;
			t.transform.position = new Vector3 (-3f, 0f, 0f);
		});
		// Listeners are attached after the first move, so only events from reaching the shop
		// trigger at x -3 are counted.
		Engine.Run (2.1f);
		L.moveBob (-1.5f);
		var completed = L.listen ("level_completed");
		var tutorial = L.listen ("Show_Shop_Tutorial");
		L.moveBob (-3f);
		Assert.True (L.bob.rigidbody2D.isKinematic);
		var shop = GameObject.Find ("Shop").GetComponent<UI_Shop> ();
		Assert.True (shop.isTutorialMode);
		Assert.NotNull (GameObject.Find ("overlay"));
		Engine.Run (0.6f);
		Assert.NotNull (GameObject.Find ("Shop Tutorial"));

		// Picks the shop skin whose data name attribute is easy. Array.Find returns null when
		// nothing matches, and the click on the next line would then throw.
		var easy = Array.Find (UnityEngine.Object.FindObjectsOfType<UI_ShopSkin> (), s => s.data.Attributes["name"].Value == "easy");
		easy.GetComponent<tk2dUIItem> ().SimulateClick ();
		// Completion must not arrive within 1.3 s of the purchase click, but must arrive by 2.4 s,
		// together with exactly one shop tutorial event.
		Engine.Run (1.3f);
		Assert.Empty (completed);
		Engine.Run (1.1f);
		Assert.Single (tutorial);
		Assert.Single (completed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelTutorialFourOpensTheGearDoorForStarsTwoAndThree () {
		var stars = new LevelCollectableStar[3];
		L.load (0, 4, c => {
			// Star i+1 is placed at x -2 - i and y 2, so the three stars sit at x -2, -3 and -4.
			for (var i = 0; i < 3; i++) {
				stars[i] = L.collectable<LevelCollectableStar> (c, "Star" + (i + 1), -2f - i, 2f, "star_collected");
			}
			O.child ("tutorial", c, typeof(LevelTutorialFour));
		});
		var door = L.listen ("Activate_Gear_Door2");
		// The stars are clicked out of order. The gear door event is expected only once all three
		// are collected, not on any earlier click.
		L.click (stars[1]);
		L.click (stars[0]);
		Assert.Empty (door);
		L.click (stars[2]);
		Assert.Single (door);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelTutorialJuiceIsDrunkByBobAndLandsOnTheTable () {
		LevelTutorialJuice juice = null;
		L.load (0, 3, c => {
			juice = O.item<LevelTutorialJuice> ("juice", c);
			juice.gameObject.AddComponent<Rigidbody2D> ();
			juice.gameObject.AddComponent<ColliderExtension> ();
			juice.gameObject.AddComponent<BoxCollider2D> ().isTrigger = true;
			juice.transform.position = new Vector3 (-3f, 0f, 0f);
			O.spine ("graphics", juice.transform);
			// The glass collider sits 5 units up inside colliders; after the landing, the first
			// child of colliders is expected to be inactive.
			O.child ("glass", O.child ("colliders", juice.transform).transform, typeof(CircleCollider2D)).transform.localPosition = new Vector3 (0f, 5f, 0f);
			O.body ("Juice Trigger", new Vector3 (-6f, 0f, 0f), "table", c);
		});
		Assert.Equal ("juice_has", anim ("juice"));
		Engine.Run (2.1f);
		L.moveBob (-3f);
		Assert.Equal ("drinks", anim ("juice"));
		Assert.Contains ("bob_drinks", O.sounds);

		// Moving the juice onto the table body at x -6 must make it jump onto the table, turn
		// kinematic and move to z 2.
		O.moveTo (juice, -6f, 0f);
		Assert.Equal ("jumps_on_the_table", anim ("juice"));
		Assert.True (juice.rigidbody2D.isKinematic);
		Assert.False (juice.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		Assert.Equal (2f, juice.transform.position.z);
		Assert.Contains ("glass_put", O.sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelLizardFirstMeetingShowsTheHintAfterTwoRestarts () {
		L.load (1, 3, c => {
			trigger (c, "hint2_trigger", -3f);
			O.child ("lizard", c, typeof(LevelLizardFirstMeeting));
		});
		var hint = L.listen ("Show_Hint2");
		// Three passes are made. The hint event is expected only on the third pass, after two
		// restarts, and never before.
		for (var restarts = 0; restarts <= 2; restarts++) {
			Engine.Run (2.1f);
			L.moveBob (-1.5f);
			L.moveBob (-3f);
			Assert.Equal (restarts == 2 ? 1 : 0, hint.Count);
			var old = L.bob;
			L.click (L.restartButton);
			// A restart replaces Bob with a new instance. The loop waits for the reference to
			// change, then one more frame, before reading the restart count.
			runUntil (() => L.bob != old);
			frames ();
			Assert.Equal (restarts + 1, SavesManager.getI.numRestart);
		}
		Assert.Empty (Engine.Exceptions);
	}
}
