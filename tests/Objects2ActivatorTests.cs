/*
 * Builds single activators alone with Engine.Build, outside any level. It drives them with
 * simulated tk2d clicks, mouse drags, posted events and physics moves, then checks their state,
 * posted events and sounds. Most builds call soundObjects so the sounds list can be read; the
 * builds that skip it make no sound assertions. screenAt converts world coordinates into screen
 * pixels for mouse input. clickable builds a squirrel whose click animation carries the given
 * spine events.
 */
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;

public class Objects2ActivatorTests : GameTest
{
	[Fact]
	public void leverClickSwitchesItUntilLocked () {
		LevelLever lever = null;
		Engine.Build (() => {
			soundObjects ();
			// The later post and listen calls show the lever reacting to lock and posting
			// switched.
			lever = item<LevelLever> ("lever", null, new[] { "lock" }, new[] { "switched" });
			lever.gameObject.AddComponent<UI_TouchClickZone> ();
			lever.gameObject.AddComponent<tk2dUIItem> ();
			Scenes.add ("graphics", lever.transform);
		});
		frames ();
		var switched = listen ("switched");
		var handle = lever.transform.FindChild ("graphics");
		lever.GetComponent<tk2dUIItem> ().SimulateClick ();
		// The wait uses exact equality, so it ends only when the handle reaches x 0.23, within 2
		// s.
		runUntil (() => handle.localPosition.x == 0.23f, 2f);
		Assert.False (lever.isLeft);
		Assert.Single (switched);
		Assert.Equal (new[] { "LeverOne_Down" }, sounds);
		// After lock, a further click must post nothing, so the switched count stays at one.
		post ("lock");
		lever.GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.Single (switched);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void physicsButtonPressesUnderABodyAndReturnsWhenItLeaves () {
		Transform box = null;
		Engine.Build (() => {
			soundObjects ();
			button ("button", true, "pressed", "released", "changed");
			box = body ("box", new Vector3 (5f, 0f, 0f)).transform.parent.parent;
			box.gameObject.AddComponent<Rigidbody2D> ();
			// The crate gets a kinematic body, and moving it onto the button must not press it.
			// The dynamic box does press it.
			body ("crate", new Vector3 (-5f, 0f, 0f)).transform.parent.parent.gameObject.AddComponent<Rigidbody2D> ().isKinematic = true;
		});
		frames ();
		var pressed = listen ("pressed");
		var released = listen ("released");
		var changed = listen ("changed");
		moveTo (GameObject.Find ("crate").transform, 0f, 0f);
		Assert.Empty (pressed);
		moveTo (box, 0f, 0f);
		Assert.Single (pressed);
		Assert.Contains ("ButtonGround_On", sounds);
		moveTo (box, 5f, 0f);
		Assert.Single (released);
		// changed is posted on both the press and the release, so the count is two.
		Assert.Equal (2, changed.Count);
		Assert.Empty (Engine.Exceptions);
	}

	static Vector3 screenAt (float x_in, float y_in) {
		// Pixels per world unit, because orthographicSize is half the view height in world units.
		// For example, with a 600 px screen height and size 3, k is 100, so (1, 1) lands 100 px
		// right of and 100 px above the screen centre.
		var k = Screen.height / (2f * tk2dCamera.Instance.camera.orthographicSize);
		return new Vector3 (Screen.width / 2f + x_in * k, Screen.height / 2f + y_in * k, 0f);
	}

	[Fact]
	public void wheelTurnsWithTheDragAndCountsTurns () {
		LevelRotatatedUI wheel = null;
		Engine.Build (() => {
			soundObjects ();
			wheel = item<LevelRotatatedUI> ("rotation_item", null, null, new[] { "turned" });
			wheel.gameObject.AddComponent<tk2dUIItem> ();
		});
		frames ();
		var turned = listen ("turned");
		Input.SetMousePosition (screenAt (1f, 1f));
		// The drag goes from (1, 1) to (-1, 1), a quarter turn about the centre, and the test
		// expects a wheel value of 0.25 for it.
		wheel.GetComponent<tk2dUIItem> ().SimulateDown ();
		frames ();
		Input.SetMousePosition (screenAt (-1f, 1f));
		frames ();
		Assert.Equal (0.25f, wheel.value, 3);
		Assert.NotEmpty (turned);
		// A press and release ends the drag. Moving the pointer to (-1, -1) afterwards must leave
		// the value at 0.25, and the rotate sound must be stopped.
		Input.PressMouse (0);
		frames ();
		Input.ReleaseMouse (0);
		frames ();
		Input.SetMousePosition (screenAt (-1f, -1f));
		frames (3);
		Assert.Equal (0.25f, wheel.value, 3);
		Assert.Contains ("Stop_Wheel_Rotate", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Click events come as alternating names and times, such as show_star at 0.5. They are
	/// attached to click_1, while static_1 carries none.
	/// </summary>
	static T clickable<T> (params object[] clickEvents_in) where T : LevelInteractiveAnimation {
		T obj = null;
		Engine.Build (() => {
			soundObjects ();
			obj = item<T> ("squirrel", null, null, new[] { "star" });
			spine ("graphics", obj.transform).anim ("static_1", 1f).anim ("click_1", 1f, clickEvents_in);
			touchZone (obj.transform);
		});
		frames ();
		return obj;
	}

	[Fact]
	public void interactiveAnimationClickPlaysAndShowsTheStar () {
		var obj = clickable<LevelInteractiveAnimation> ("show_star", 0.5f);
		var star = listen ("star");
		var zoneItem = obj.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		zoneItem.SimulateClick ();
		Assert.Equal ("click_1", obj.GetComponentInChildren<SkeletonAnimation> ().AnimationName);
		// Running 0.6 s passes the show_star event at 0.5 s. By then the touch zone is expected to
		// have switched itself off.
		Engine.Run (0.6f);
		Assert.Single (star);
		Assert.False (zoneItem.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void interactiveAnimationPostsTheStarOfItsStillAnimationOnce () {
		LevelInteractiveAnimation obj = null;
		Engine.Build (() => {
			obj = item<LevelInteractiveAnimation> ("squirrel", null, null, new[] { "star" });
			// Here the event sits on the still animation static_1. With no click at all, a single
			// star must be posted within 0.6 s.
			spine ("graphics", obj.transform).anim ("static_1", 1f, "show_star", 0.5f);
			touchZone (obj.transform);
		});
		frames ();
		var star = listen ("star");
		Engine.Run (0.6f);
		Assert.Single (star);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void snailSquirrelPlaysTheSoundsOfItsSpineEvents () {
		// The two events fire at 0.2 s and 0.4 s, so running 0.5 s after the click covers both
		// sounds.
		var obj = clickable<LevelSnailSquirell> ("snd1", 0.2f, "snd2", 0.4f);
		obj.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ().SimulateClick ();
		Engine.Run (0.5f);
		Assert.Contains ("Face_punch_01", sounds);
		Assert.Contains ("bob_inlove", sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void dharmaDisplayCountsDownAndOnTapCountsBackUp () {
		LevelDharmaDisplay display = null;
		Engine.Build (() => {
			display = item<LevelDharmaDisplay> ("dharma");
			spine ("graphics", display.transform);
			touchZone (display.transform);
			Scenes.add<tk2dTextMesh> ("counter", display.transform);
		});
		var counter = display.GetComponentInChildren<tk2dTextMesh> ();
		Engine.Run (1f);
		Assert.Equal ("105", counter.text);
		display.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ().SimulateClick ();
		var graphics = display.GetComponentInChildren<SkeletonAnimation> ();
		Assert.Equal ("counting_numbers", graphics.AnimationName);
		// After the tap, the wait lasts up to 3 s for the counting animation to return to
		// static_figures. The counter must then read 108.
		runUntil (() => graphics.AnimationName == "static_figures", 3f);
		Assert.Equal ("108", counter.text);
		Assert.Empty (Engine.Exceptions);
	}
}
