using System.Collections.Generic;
using UnityEngine;
using Xunit;
using O = Objects1Scene;

public class Objects1FrameworkTests : GameTest
{
	/// <summary>
	/// A bare object named `bob` with a trigger BoxCollider2D child named `sensor`, which is what
	/// triggers react to as Bob.
	/// </summary>
	static GameObject sensorBob (float x_in) {
		var bob = Scenes.add ("bob");
		bob.transform.position = new Vector3 (x_in, 0f, 0f);
		var sensor = O.child ("sensor", bob.transform).AddComponent<BoxCollider2D> ();
		sensor.isTrigger = true;
		return bob;
	}

	/// <summary>
	/// The down sprite name is the item name plus `_down`, and the up sprite is set on the
	/// `graphics` child; own and send events go to the item.
	/// </summary>
	static BaseUIItem button (string name_in, string upSprite_in, string[] own_in, string[] send_in) {
		var b = O.item<BaseUIItem> (name_in, null, own_in, send_in);
		b.gameObject.AddComponent<BoxCollider> ();
		b.gameObject.AddComponent<UI_TouchClickZone> ();
		b.gameObject.AddComponent<tk2dUIItem> ();
		b.onDownSpriteName = name_in + "_down";
		O.child ("graphics", b.transform).AddComponent<tk2dSprite> ().SetSprite (upSprite_in);
		return b;
	}

	[Fact]
	public void levelTriggerPostsWhenBobsSensorEntersAndFollowsItsActivationEvents () {
		LevelTrigger trigger = null, plain = null;
		GameObject bob = null;
		Engine.Build (() => {
			// The trigger owns `trigger_7_on` and `trigger_7_off` and posts `trigger_7_bob_enter`
			// when Bob's sensor enters.
			trigger = O.item<LevelTrigger> ("trigger_7", null, new[] { "trigger_7_on", "trigger_7_off" }, new[] { "trigger_7_bob_enter" });
			O.zone (trigger.transform);
			plain = O.item<LevelTrigger> ("plain", null, new[] { "trigger_7_on", "trigger_7_off" });
			// `plain` listens to the same events but is not an events object, so `trigger_7_off`
			// does not unhook it; it sits at x 10, away from the other zone.
			plain.GetComponent<LevelItem> ().isEventsObject = false;
			plain.transform.position = new Vector3 (10f, 0f, 0f);
			O.zone (plain.transform);
			bob = sensorBob (-5f);
		});
		frames ();
		var posted = O.listen ("trigger_7_bob_enter");
		var entered = new List<string> ();
		var bobEntered = 0;
		trigger.onColliderEnter_evnt += c => entered.Add (c.name);
		trigger.onBobEnter_evnt += c => bobEntered++;
		plain.onBobEnter_evnt += c => bobEntered += 10;

		// The box goes into the zone first, so its collider `main` is logged before Bob's
		// `sensor`; only the sensor counts as Bob.
		var box = O.body ("box", new Vector3 (-5f, 3f, 0f));
		O.moveTo (box.transform.parent.parent, 0f, 0f);
		O.moveTo (bob.transform, 0f, 0f);
		Assert.Equal (new[] { "main", "sensor" }, entered);
		Assert.Equal (new Object[] { trigger }, posted);
		Assert.Equal (1, bobEntered);

		// "off" unhooks the zone (not the trigger that is no events object); "on" hooks it again, once.
		NotificationCenter.getI.postNotification ("trigger_7_off");
		O.moveTo (bob.transform, -5f, 0f);
		O.moveTo (bob.transform, 0f, 0f);
		O.moveTo (bob.transform, 10f, 0f);
		Assert.Single (posted);
		// With the zone unhooked, leaving and re-entering posts nothing, and entering `plain` at x
		// 10 adds 10, so the count goes from 1 to 11.
		Assert.Equal (11, bobEntered);
		NotificationCenter.getI.postNotification ("trigger_7_on");
		// Posting `on` twice still hooks the zone once: the next entry gives one post and adds 1,
		// to 12.
		NotificationCenter.getI.postNotification ("trigger_7_on");
		O.moveTo (bob.transform, 0f, 0f);
		Assert.Equal (2, posted.Count);
		Assert.Equal (12, bobEntered);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void colliderExtensionRelaysTriggerAndCollisionMessages () {
		ColliderExtension zone = null, wall = null;
		Engine.Build (() => {
			// The zone is a trigger on `water`; the wall at x 5 is a solid collider, so it reports
			// collisions instead.
			zone = O.zone (Scenes.add ("water").transform);
			wall = Scenes.add<ColliderExtension> ("wall");
			wall.gameObject.AddComponent<BoxCollider2D> ();
			wall.transform.position = new Vector3 (5f, 0f, 0f);
		});
		var log = new List<string> ();
		zone.onColliderEnter_evnt += c => log.Add ("enter " + c.name);
		zone.onColliderStay_evnt += c => log.Add ("stay " + c.name);
		zone.onColliderExit_evnt += c => log.Add ("exit " + c.name);
		zone.onColliderOut_evnt += c => log.Add ("out " + c.name);
		wall.onCollisionEnter_evnt += c => log.Add ("hit " + c.name);
		var ball = O.body ("ball", new Vector3 (-5f, 0f, 0f));
		var root = ball.transform.parent.parent;

		// Entering, moving 0.1 inside, leaving at 2.5 and hitting the wall at 5 give enter, stay,
		// exit and hit in that order; `out` is not logged on this path.
		O.moveTo (root, 0f, 0f);
		O.moveTo (root, 0.1f, 0f);
		O.moveTo (root, 2.5f, 0f);
		O.moveTo (root, 5f, 0f);
		Assert.Equal (new[] { "enter main", "stay main", "exit main", "hit main" }, log);
	}

	[Fact]
	public void customColliderBuildsItsColliderFromTheSprite () {
		CustomCollider square = null, round = null;
		Engine.Build (() => {
			// A LevelParams object is added for `getInstance`, which the debug check at the end
			// reads.
			Scenes.add<LevelParams> ("level_template");
			square = Scenes.add<CustomCollider> ("square", null, typeof(MeshRenderer), typeof(tk2dSprite));
			square.isTrigger = true;
			square.GetComponent<tk2dSprite> ().SetSprite ("square");
			// A square sprite scaled (2, 0.5) gives a box of size (2, 0.5); the circle scaled 3
			// gives radius 1.5, half the scale.
			square.GetComponent<tk2dSprite> ().scale = new Vector3 (2f, 0.5f, 1f);
			round = Scenes.add<CustomCollider> ("round", null, typeof(MeshRenderer), typeof(tk2dSprite));
			// `isDynamicMovable` leaves the circle collider a non-trigger.
			round.isDynamicMovable = true;
			round.GetComponent<tk2dSprite> ().SetSprite ("circle");
			round.GetComponent<tk2dSprite> ().scale = new Vector3 (3f, 3f, 1f);
		});
		var box = square.GetComponent<BoxCollider2D> ();
		Assert.Equal (new Vector2 (2f, 0.5f), box.size);
		Assert.True (box.isTrigger);
		Assert.Equal (1.5f, round.GetComponent<CircleCollider2D> ().radius);
		Assert.False (round.GetComponent<CircleCollider2D> ().isTrigger);
		Assert.NotNull (box.sharedMaterial);
		Assert.NotSame (box.sharedMaterial, Resources.Load ("physics/all"));
		frames ();
		Assert.True (square.GetComponent<MeshRenderer> ().enabled);
		// Clearing `toShowDebug` hides the collider's mesh on the next frame.
		LevelParams.getInstance ().toShowDebug = false;
		frames ();
		Assert.False (square.GetComponent<MeshRenderer> ().enabled);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void baseUIItemPressesOnceOrReturnsAndFollowsItsActivationEvents () {
		BaseUIItem once = null, back = null;
		Engine.Build (() => {
			once = button ("lever", "lever_up", null, new[] { "lever_pressed" });
			back = button ("pedal", "pedal_up", new[] { "pedal_on", "pedal_off" }, new[] { "pedal_down", "pedal_released" });
			back.isReturnButton = true;
		});
		frames ();
		var pressed = O.listen ("lever_pressed");
		var down = O.listen ("pedal_down");
		var released = O.listen ("pedal_released");
		var got = new List<BaseUIItem> ();
		once.onPressed_evnt += got.Add;

		// The lever is not a return button, so only the first of two clicks counts: one handler
		// call, one post, the down sprite, the `arrow` cursor and a press sound.
		once.GetComponent<tk2dUIItem> ().SimulateClick ();
		once.GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.Equal (new[] { once }, got);
		Assert.Single (pressed);
		Assert.Equal ("lever_down", once.transform.FindChild ("graphics").GetComponent<tk2dSprite> ().CurrentSprite.name);
		Assert.Equal ("arrow", once.touchItemUtil.cursorState);
		Assert.Contains ("ButtonUser_Down", O.sounds);

		var ui = back.GetComponent<tk2dUIItem> ();
		var sprite = back.transform.FindChild ("graphics").GetComponent<tk2dSprite> ();
		// A return button shows its down sprite and `arrow` while held, and goes back to up and
		// `hand` on release; a full click posts both `pedal_down` and `pedal_released`, so both
		// counts reach 2.
		ui.SimulateDown ();
		Assert.Equal ("pedal_down", sprite.CurrentSprite.name);
		Assert.Equal ("arrow", back.touchItemUtil.cursorState);
		ui.SimulateUp ();
		Assert.Equal ("pedal_up", sprite.CurrentSprite.name);
		Assert.Equal ("hand", back.touchItemUtil.cursorState);
		ui.SimulateClick ();
		Assert.Equal (2, down.Count);
		Assert.Equal (2, released.Count);

		// `pedal_off` disables the button: a click posts nothing and the cursor shows `arrow`;
		// `pedal_on` enables it again.
		NotificationCenter.getI.postNotification ("pedal_off");
		ui.SimulateClick ();
		Assert.Equal (2, down.Count);
		Assert.Equal ("arrow", back.touchItemUtil.cursorState);
		NotificationCenter.getI.postNotification ("pedal_on");
		ui.SimulateClick ();
		Assert.Equal (3, down.Count);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void uiButtonSwapsItsSpritesAndPostsOnRelease () {
		UI_Button pause = null, secret = null;
		Engine.Build (() => {
			pause = Scenes.add<UI_Button> ("pause_btn", null, typeof(tk2dSprite), typeof(tk2dUIItem), typeof(BoxCollider));
			pause.buttonName = "btn_pause";
			pause.eventWillSend = "pause_pressed";
			secret = Scenes.add<UI_Button> ("secret_button", null, typeof(tk2dSprite), typeof(tk2dUIItem), typeof(BoxCollider));
			secret.buttonName = "btn_secret";
			secret.eventWillSend = "secret_pressed";
		});
		frames ();
		var posted = O.listen ("pause_pressed");
		var ui = pause.GetComponent<tk2dUIItem> ();
		var sprite = pause.GetComponent<tk2dSprite> ();
		// Sprite names are `buttonName` plus `_over`, `_down` or `_up`; the event is posted only
		// on release, with the button as sender.
		ui.SimulateHoverOver ();
		Assert.Equal ("btn_pause_over", sprite.CurrentSprite.name);
		ui.SimulateDown ();
		Assert.Equal ("btn_pause_down", sprite.CurrentSprite.name);
		Assert.Contains ("i_tap", O.sounds);
		Assert.Empty (posted);
		ui.SimulateUp ();
		Assert.Equal ("btn_pause_up", sprite.CurrentSprite.name);
		Assert.Equal (new Object[] { pause }, posted);

		// A disabled button posts nothing on a click.
		pause.isEnabled = false;
		ui.SimulateClick ();
		Assert.Single (posted);
		var secretPosts = O.listen ("secret_pressed");
		// The `secret_button` posts nothing on a click and its sprite name is empty.
		secret.GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.Empty (secretPosts);
		Assert.Equal ("", secret.GetComponent<tk2dSprite> ().CurrentSprite.name);
	}

	[Fact]
	public void uiCursorTakesTheStateOfTheTouchZoneUnderThePointer () {
		// On a desktop platform the cursor object hides the system cursor and draws its own.
		Application.platform = RuntimePlatform.WindowsPlayer;
		UICursor cursor = null;
		BaseUIItem lever = null;
		Engine.Build (() => {
			cursor = Scenes.add<UICursor> ("cursor");
			cursor.graphix = O.spine ("graphics", cursor.transform);
			lever = button ("lever", "lever_up", null, null);
			lever.transform.position = new Vector3 (2f, 0f, 0f);
			Scenes.add ("wall", null, typeof(BoxCollider));
		});
		Input.SetMousePosition (new Vector3 (Screen.width / 2f, Screen.height / 2f, 0f));
		frames ();
		Assert.False (Screen.showCursor);
		Assert.Null (cursor.graphix.AnimationName);
		// The screen origin maps to the left edge of the view, so half the screen width divided by
		// that edge's world distance gives pixels per world unit; the pointer is then put 2 units
		// right of centre, on the lever.
		var point = tk2dCamera.Instance.camera.ScreenToWorldPoint (Vector3.zero);
		var perUnit = Screen.width / 2f / -point.x;
		Input.SetMousePosition (new Vector3 (Screen.width / 2f + 2f * perUnit, Screen.height / 2f, 0f));
		frames ();
		Assert.True (cursor.transform.position == new Vector3 (2f, 0f, 0f));
		Assert.Equal ("hand", cursor.graphix.AnimationName);
		lever.GetComponent<tk2dUIItem> ().SimulateClick ();
		frames ();
		// After the lever's one click, the cursor over it shows `arrow`.
		Assert.Equal ("arrow", cursor.graphix.AnimationName);
		Assert.Empty (Engine.Exceptions);

		// Not a desktop: the cursor hides itself.
		Application.platform = RuntimePlatform.LinuxPlayer;
		Engine.Build (() => cursor = Scenes.add<UICursor> ("cursor2"));
		frames ();
		Assert.False (cursor.gameObject.activeSelf);
	}
}
