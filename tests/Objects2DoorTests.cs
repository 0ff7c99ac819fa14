/*
 * Tests doors and door-like objects built alone with Engine.Build. These are sliding doors, tiled
 * doors that shrink and grow, a button-held switch door, a three-door button pattern, darkness, a
 * fake exit, and the magic box that ends by opening the golden-key door. slidingDoor returns the
 * door's sliding child, whose local y the tests compare with the open height of 2. Tiled doors are
 * read through size().y, which the tests expect at 0 when open and 200 when shut, and through
 * their box collider's width.
 */
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;

public class Objects2DoorTests : GameTest
{
	/// <summary>
	/// The event names passed in are the ones the door reacts to, such as open and close, or
	/// toggle.
	/// </summary>
	static Transform slidingDoor<T> (string[] own_in) where T : LevelDoor {
		T door = null;
		Engine.Build (() => {
			door = item<T> ("door_1", null, own_in);
			// The door starts closed, so the first open or toggle must slide the child up to y 2.
			door.isOpened = false;
			door.openPositionY = 2f;
			Scenes.add ("door", door.transform);
		});
		frames ();
		return door.transform.FindChild ("door");
	}

	[Fact]
	public void doorSlidesOpenAndBackOnItsEvents () {
		var slab = slidingDoor<LevelDoor> (new[] { "open", "close" });
		post ("open");
		Engine.Run (1.5f);
		Assert.Equal (2f, slab.localPosition.y);
		post ("close");
		Engine.Run (1.5f);
		Assert.Equal (0f, slab.localPosition.y);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void doorSwitchTogglesEachTime () {
		var slab = slidingDoor<LevelDoorSwitch> (new[] { "toggle" });
		for (var i = 0; i < 3; i++) {
			post ("toggle");
			Engine.Run (1.5f);
			// Even passes open and odd passes close: i 0 gives 2, i 1 gives 0 and i 2 gives 2.
			Assert.Equal (i % 2 == 0 ? 2f : 0f, slab.localPosition.y);
		}
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void tiledDoorShrinksOpenAndGrowsShut () {
		LevelTiledDoor door = null;
		Engine.Build (() => {
			soundObjects ();
			door = tiledDoor<LevelTiledDoor> ("door_1", false, "open", "close");
		});
		frames ();
		var box = door.GetComponentInChildren<BoxCollider2D> ();
		Assert.Equal (1f, box.size.x);
		post ("open");
		// Exact comparisons mean each wait ends only at the end size, within 2 s. The collider
		// width follows the door, 0 when open and 1 when shut.
		runUntil (() => door.size ().y == 0f, 2f);
		Assert.Equal (0f, box.size.x);
		post ("close");
		runUntil (() => door.size ().y == 200f, 2f);
		Assert.Equal (1f, box.size.x);
		// Opening and closing each play one sound, in that order and no others.
		Assert.Equal (new[] { "Door_Right", "Door_Left" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void tiledDoorSwitchClosesWhileItsButtonIsHeld () {
		LevelTiledDoorSwitch door = null;
		Transform box = null;
		Engine.Build (() => {
			soundObjects ();
			button ("DoorOnOffBtn", true);
			door = tiledDoor<LevelTiledDoorSwitch> ("door_1", true, "toggle");
			door.isNeedDoorOnOffBtn = true;
			// The door is at x 20, away from the button at the origin that the box presses.
			door.transform.position = new Vector3 (20f, 0f, 0f);
			box = body ("box", new Vector3 (5f, 0f, 0f)).transform.parent.parent;
			box.gameObject.AddComponent<Rigidbody2D> ();
		});
		frames ();
		// The box holds the button for 0.5 s and is then moved off. The size must then stay where
		// it stopped, between 50 and 150 of the full 200.
		moveTo (box, 0f, 0f);
		Engine.Run (0.5f);
		moveTo (box, 5f, 0f);
		var frozen = door.size ().y;
		Engine.Run (0.5f);
		Assert.InRange (frozen, 50f, 150f);
		Assert.Equal (frozen, door.size ().y);
		// A toggle afterwards must still run the door fully shut to 200.
		post ("toggle");
		runUntil (() => door.size ().y == 200f, 2f);
		Assert.False (door.isOpened);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fourDoorsTakeTheButtonsPattern () {
		var doors = new LevelTiledDoorSwitch[3];
		Engine.Build (() => {
			soundObjects ();
			for (var i = 0; i < 3; i++) {
				// The doors are named Door1 to Door3 and react to door0 to door2. Level4Doors is
				// built with no events of its own.
				doors[i] = tiledDoor<LevelTiledDoorSwitch> ("Door" + (i + 1), true, "door" + i);
			}
			item<Level4Doors> ("doors", null, new string[0]);
		});
		frames ();
		post ("Button2");
		Engine.Run (1.5f);
		// Button2 is expected to open only the second door and leave the first fully shut at 200.
		// Button4 then opens only the first.
		Assert.Equal (new[] { false, true, false }, System.Array.ConvertAll (doors, d => d.isOpened));
		Assert.Equal (200f, doors[0].size ().y);
		post ("Button4");
		Engine.Run (1.5f);
		Assert.Equal (new[] { true, false, false }, System.Array.ConvertAll (doors, d => d.isOpened));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void darknessFadesAndDropsItsClickBlocker () {
		LevelDarkness dark = null;
		tk2dSlicedSprite sprite = null;
		Engine.Build (() => {
			soundObjects ();
			dark = item<LevelDarkness> ("darkness", null, new[] { "lamp" });
			dark.gameObject.AddComponent<BoxCollider> ();
			sprite = Scenes.add<tk2dSlicedSprite> ("graphics", dark.transform);
			sprite.dimensions = new Vector2 (500f, 300f);
		});
		frames ();
		// The collider size is read after the first frames, and the later assertion shows it as a
		// click blocker over the 500 by 300 sprite.
		Assert.Equal (new Vector3 (4.7f, 2.7f, 1f), dark.GetComponent<BoxCollider> ().size);
		// The lamp event must fade the sprite to alpha 0 within 1.2 s, remove the BoxCollider and
		// play one lamp sound.
		post ("lamp");
		Engine.Run (1.2f);
		Assert.Equal (0f, sprite.color.a);
		Assert.Null (dark.GetComponent<BoxCollider> ());
		Assert.Equal (new[] { "Lamp_On" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fakeExitAppearsThenHides () {
		LevelFakeExit exit = null;
		Engine.Build (() => {
			soundObjects ();
			exit = item<LevelFakeExit> ("fake_exit", null, new[] { "show", "hide" });
			spine ("graphics", exit.transform);
			spine ("pointer", exit.transform);
			zone (item<LevelTrigger> ("Trigger", exit.transform).transform);
		});
		frames ();
		var graphics = exit.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
		var trigger = exit.transform.FindChild ("Trigger").gameObject;
		// The fake exit starts with its graphics disabled and its trigger inactive. show enables
		// both, and hide deactivates the trigger again.
		Assert.False (graphics.enabled);
		Assert.False (trigger.activeSelf);
		post ("show");
		Assert.True (graphics.enabled && trigger.activeSelf);
		Assert.Equal ("appears", graphics.AnimationName);
		Engine.Run (1.1f);
		Assert.Equal ("statics", graphics.AnimationName);
		post ("hide");
		Assert.Equal ("disappear", graphics.AnimationName);
		Assert.False (trigger.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void magicBoxCyclesToTheKeyThatOpensTheDoor () {
		LevelMagicBox box = null;
		SkeletonAnimation graphics = null;
		Engine.Build (() => {
			soundObjects ();
			box = item<LevelMagicBox> ("magic_box", null, new[] { "box" });
			graphics = spine ("graphics", box.transform);
			box.Frog = Scenes.add ("frog");
			box.skeleton = Scenes.add ("skeleton");
			Scenes.add ("graphics", box.skeleton.transform);
			box.bumblebee = Scenes.add ("bumblebee");
			box.key = Scenes.add ("key");
			spine ("graphics", box.key.transform);
			// The key trigger's root is placed at x 10, where the sensor below is first created.
			zone (item<LevelTrigger> ("KeyTrigger").transform).transform.parent.parent.position = new Vector3 (10f, 0f, 0f);
			spine ("graphics", Scenes.add ("DoorForGoldenKey").transform);
			var doors = item<LevelInteractiveAnimation> ("doors_for_button");
			spine ("graphics", doors.transform);
			touchZone (doors.transform);
		});
		frames ();
		var disabled = listen ("disable_button");
		Assert.True (box.Frog.activeSelf);
		// The sensor starts on the key trigger and is moved to -10 after a frame, so bringing it
		// back later counts as a fresh entry.
		var bob = sensor (new Vector3 (10f, 0f, 0f)).transform.parent;
		frames ();
		bob.position = new Vector3 (-10f, 0f, 0f);
		// Each box event must start drops, and the loop waits for up. After three events the key
		// is shown, the frog destroyed, the button disabled once and the button doors closed.
		for (var i = 0; i < 3; i++) {
			post ("box");
			Assert.Equal ("drops", graphics.AnimationName);
			runUntil (() => graphics.AnimationName == "up", 3f);
		}
		Assert.True (box.key.activeSelf);
		Assert.Null (GameObject.Find ("frog"));
		Assert.Single (disabled);
		Assert.Equal ("close", GameObject.Find ("doors_for_button").GetComponentInChildren<SkeletonAnimation> ().AnimationName);
		var keyAnim = box.key.GetComponentInChildren<SkeletonAnimation> ();
		// Returning to the key opens it and raises it, which in turn raises the golden-key door.
		// The test then waits for both the door and the key to be destroyed.
		bob.position = new Vector3 (10f, 0f, 0f);
		frames ();
		Assert.Equal ("open", keyAnim.AnimationName);
		runUntil (() => keyAnim.AnimationName == "rises_key", 2f);
		Assert.Equal ("rises_door", GameObject.Find ("DoorForGoldenKey").GetComponentInChildren<SkeletonAnimation> ().AnimationName);
		runUntil (() => GameObject.Find ("DoorForGoldenKey") == null && box.key == null, 2f);
		Assert.Empty (Engine.Exceptions);
	}
}
