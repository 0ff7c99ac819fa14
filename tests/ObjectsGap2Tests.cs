/*
 * Drives level objects through single branches, some in small built scenes and some in played or
 * loaded levels. Private helpers turn world points into screen pixels, drag a rotation wheel frame
 * by frame, create a wheel that can take a simulated press, and assemble ice cubes, optionally
 * with a wasp, for the Grinch arena. Each test sets up, acts by events, moves, drags or clicks,
 * and checks animations, positions, sounds and that the engine recorded no exceptions.
 */
using UnityEngine;
using Xunit;
using L = LevelScene;
using static Objects1Scene;
using static Objects2Scene;
using static Objects3Scene;

// More branches of the level objects the first tests leave untried: the fireball on Bob, the bridge's timer, the
// flight stopped by the ground, the one-way wheel and the platform it drives, the left-turning angle, the current's
// own on/off events, the forced bubble hint, the shadow Bob on reload, the gun fireball through portals, the
// Grinch's last ice and the frog's snow.
public class ObjectsGap2Tests : GameTest
{
	/// <summary>
	/// Converts a world point to screen pixels for a camera centred on the origin, with k as pixels
	/// per world unit: the screen height over the view's full orthographic height. With a 600-pixel
	/// screen and orthographic size 5, k is 60, so world (1, 1) sits 60 pixels right of and above
	/// the screen centre.
	/// </summary>
	static Vector3 screenAt (float x_in, float y_in) {
		var k = Screen.height / (2f * tk2dCamera.Instance.camera.orthographicSize);
		return new Vector3 (Screen.width / 2f + x_in * k, Screen.height / 2f + y_in * k, 0f);
	}

	// Drags the wheel (at the origin) from one world point to the next, a frame at each.
	static void drag (LevelRotatatedUI wheel_in, params float[] xys_in) {
		// The press lands at the first point before any frame runs, so the loop's first frame
		// repeats that point and only the later pairs move the pointer.
		Input.SetMousePosition (screenAt (xys_in[0], xys_in[1]));
		wheel_in.GetComponent<tk2dUIItem> ().SimulateDown ();
		for (var i = 0; i < xys_in.Length; i += 2) {
			Input.SetMousePosition (screenAt (xys_in[i], xys_in[i + 1]));
			Engine.Frame ();
		}
	}

	/// <summary>
	/// Wraps item with a tk2dUIItem so that drag can simulate a press on the wheel.
	/// </summary>
	static LevelRotatatedUI wheel (Transform parent_in, string name_in, params string[] send_in) {
		var w = item<LevelRotatatedUI> (name_in, parent_in, null, send_in);
		w.gameObject.AddComponent<tk2dUIItem> ();
		return w;
	}

	/// <summary>
	/// The fireball waits kinematic at (5, 5) until "drop", and it must turn dynamic within 2.5
	/// seconds.
	/// </summary>
	[Fact]
	public void fireballFallingOnBobBurnsHim () {
		LevelFireballWithShadow ball = null;
		L.play (1, 2, c => {
			var root = Scenes.add ("fireball", c).transform;
			Scenes.add<tk2dSprite> ("shadow", root);
			ball = item<LevelFireballWithShadow> ("ball", root, new[] { "drop" });
			ball.gameObject.AddComponent<Rigidbody2D> ().isKinematic = true;
			spine ("graphics", ball.transform);
			zone (ball.transform);
			child ("physics", ball.transform.FindChild ("colliders"));
			child ("fire_on_the_ground", ball.transform, typeof(ParticleSystem)).SetActive (false);
			ball.at (5f, 5f);
		});
		post ("drop");
		runUntil (() => !ball.rigidbody2D.isKinematic, 2.5f);
		// From above, its trigger meets Bob's sensor before his body.
		moveTo (ball, L.bob.transform.position.x, L.bob.transform.position.y + 0.85f);
		Assert.Equal ("burns", L.bob.bob.AnimationName);
		Assert.Equal ("burn_away", anim (ball));
		Assert.True (ball.rigidbody2D.isKinematic);
		Assert.False (ball.transform.parent.FindChild ("shadow").gameObject.activeSelf);
		Assert.Contains ("Fireball_Explosion", sounds);
		runUntil (() => ball == null, 2f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void bridgeBreaksOnItsTimerUnderBobWhoStaysOnIt () {
		LevelBreakingBridge bridge = null;
		Engine.Build (() => {
			bridge = Objects2Scene.bridge ();
			bridge.waitingTime = 1f;
		});
		// The sensor starts at x 5 and is moved onto the bridge at x 0 only after the first frame.
		var bob = sensor (new Vector3 (5f, 0f, 0f));
		frames ();
		moveTo (bob.transform.parent, 0f, 0f);
		Engine.Run (0.9f);
		Assert.Equal ("jolting_bob_go", anim (bridge));
		Engine.Run (0.2f);
		Assert.Equal ("breaks", anim (bridge));
		Assert.False (bridge.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
		runUntil (() => bridge == null, 2f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void flyingBobStopsShortOfHisFlagWhereHeTouchesTheGround () {
		LevelMagicFlyArea area = null;
		L.play (1, 2, c => {
			area = item<LevelMagicFlyArea> ("fly_area", c, new string[0]);
			area.gameObject.AddComponent<BoxCollider> ();
			area.gameObject.AddComponent<UI_TouchClickZone> ();
			area.gameObject.AddComponent<tk2dUIItem> ();
			zone (area.transform, "area", 20f);
			body ("ground", new Vector3 (7f, 1f, 0f), "c", c);
			var fly = item<LevelMagicFly> ("magic_fly", c).at (5f, 0f);
			zone (fly.transform);
			spine ("graphics", fly.transform);
		});
		L.moveBob (5f);
		runUntil (() => L.bob.bob.AnimationName == "static_bobofly", 2f);
		Objects2bScene.pointAt (8f, 1f);
		area.GetComponent<tk2dUIItem> ().SimulateDown ();
		var flag = GameObject.Find ("Bobofly Flag(Clone)");
		runUntil (() => flag == null, 2f);
		Engine.Run (1f);
		Assert.InRange (L.bob.transform.position.x, 6f, 7.2f);
		Assert.True (L.bob.isFly);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void oneWayWheelIgnoresADragTheOtherWay () {
		LevelRotatatedUI w = null;
		Engine.Build (() => {
			soundObjects ();
			w = wheel (null, "rotation_item", "turned");
			// rotationRules 1 lets the wheel turn one way only.
			w.rotationRules = 1;
		});
		frames ();
		var turned = listen ("turned");
		// From (1, 1) to (1, -1) is a quarter turn clockwise about the origin, which this wheel
		// refuses: its value stays 0 and no event is sent.
		drag (w, 1f, 1f, 1f, -1f);
		Assert.Equal (0f, w.value);
		Assert.Empty (turned);
		// The value carries over between drags, so the third drag raises the 0.25 left by the
		// second to 0.75.
		drag (w, 1f, -1f, -1f, 1f);
		Assert.Equal (0.25f, w.value, 3);
		Assert.NotEmpty (turned);
		drag (w, -1f, -1f, 1f, -1f);
		Assert.Equal (0.75f, w.value, 3);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void wheelTurnedBackPastZeroCountsTheTurnBack () {
		LevelRotatatedUI w = null;
		Engine.Build (() => {
			soundObjects ();
			w = wheel (null, "rotation_item");
		});
		frames ();
		// (1, 0.9827) lies at atan 0.9827 ≈ 44.5°, half a degree clockwise of (1, 1) at 45°, so
		// the wheel turns back just past zero into a small negative value.
		drag (w, 1f, 1f, 1f, 0.9827f);
		Assert.InRange (w.value, -0.01f, 0f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void platformOnAWheelStepsAgainstItsTurnAndStopsAtTheFirstPoint () {
		LevelMovablePlatform p = null;
		LevelRotatatedUI w = null;
		Engine.Build (() => {
			// The platform starts at x 1.07 on its path and follows the wheel through
			// useRotationTool.
			p = Objects2bScene.platform<LevelMovablePlatform> ("lift", null, null, 1f, 3f, 4f);
			p.useRotationTool = true;
			p.transform.position = new Vector3 (1.07f, 0f, 0f);
			w = wheel (p.transform.parent, "rotation_item(Clone)");
		});
		frames ();
		// A counterclockwise quarter turn, (1, 1) to (-1, 1), moves the platform left by 0.05,
		// from 1.07 to 1.02, and the reverse quarter turn brings it back.
		drag (w, 1f, 1f, -1f, 1f);
		frames ();
		Assert.Equal (1.02f, p.transform.position.x, 3);
		drag (w, -1f, 1f, 1f, 1f);
		frames ();
		Assert.Equal (1.07f, p.transform.position.x, 3);
		// A half turn the same way would move it 0.1, to 0.97, but the platform stops at x 1.
		drag (w, 1f, 1f, -1f, 1f, -1f, -1f);
		frames ();
		Assert.Equal (1f, p.transform.position.x, 3);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void verticalPlatformOnAWheelCarriesItsRiderUpAndDown () {
		LevelMovablePlatform p = null;
		LevelRotatatedUI w = null;
		Transform rider = null;
		Engine.Build (() => {
			p = Objects2bScene.platform<LevelMovablePlatform> ("lift", null, null, 0f, 0f, 0f);
			var path = p.transform.parent.FindChild ("path");
			// The three path points are set to y 3, 2 and 1, and the platform starts at the middle
			// one, y 2.
			for (var i = 0; i < 3; i++) {
				path.GetChild (i).position = new Vector3 (0f, 3f - i, 0f);
			}
			p.useRotationTool = p.isVerticalMoving = p.isDetectObjects = true;
			p.gameObject.AddComponent<BoxCollider2D> ().isTrigger = true;
			p.transform.position = new Vector3 (0f, 2f, 0f);
			w = wheel (p.transform.parent, "rotation_item(Clone)");
			rider = Scenes.add ("bob").transform;
			Scenes.add<BoxCollider2D> ("idle", Scenes.add ("physics", rider).transform);
			// The rider's physics/idle collider starts at the platform's own point, and after the
			// drag the rider must sit at the platform's new height.
			rider.position = new Vector3 (0f, 2f, 0f);
		});
		frames ();
		drag (w, 1f, 1f, -1f, 1f);
		frames ();
		Assert.NotEqual (2f, p.transform.position.y);
		Assert.Equal ((0f, p.transform.position.y), (rider.position.x, rider.position.y));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void leftTurningAngleGoesTo270ThenBackTo180 () {
		LevelAngle angle = null;
		Engine.Build (() => {
			soundObjects ();
			angle = item<LevelAngle> ("angle", null, new[] { "turn" });
			// Each turn goes -90°: from 0 to -90, which Unity reports as 270, then to -180,
			// reported as 180; 0.6 seconds is allowed per turn.
			angle.rotateToLeft = true;
		});
		frames ();
		post ("turn");
		Engine.Run (0.6f);
		Assert.Equal (270f, angle.transform.localEulerAngles.z, 2);
		post ("turn");
		Engine.Run (0.6f);
		Assert.Equal (180f, angle.transform.localEulerAngles.z, 2);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void currentTurnsOnAndOffOnItsOwnEventsLeavingItsPartner () {
		LevelSwitchElectricity[] pair = null;
		Engine.Build (() => pair = currentPair ("current_ low_on", new[] { "", "", "first_off" }, new[] { "", "", "is_off" },
			new[] { "", "second_on" }, new[] { "", "is_on" }));
		frames ();
		var on = listen ("is_on");
		var off = listen ("is_off");
		// Posting "second_on" twice still yields a single "is_on", so the repeat is not passed on.
		post ("second_on");
		post ("second_on");
		Assert.Equal (new[] { true, true }, System.Array.ConvertAll (pair, c => c.isOn));
		Assert.Equal ("current_ low_switched", anim (pair[1]));
		Assert.True (pair[1].transform.FindChild ("colliders").FindChild ("trigger").gameObject.activeSelf);
		// "first_off" switches off only the first current; the second stays on, and after 1.1
		// seconds both settle into steady animations.
		post ("first_off");
		Assert.Equal (new[] { false, true }, System.Array.ConvertAll (pair, c => c.isOn));
		Assert.Equal ("current_ low_disconnected", anim (pair[0]));
		Engine.Run (1.1f);
		Assert.Equal ("current_ low_on", anim (pair[1]));
		Assert.Equal ("current_ low_off", anim (pair[0]));
		Assert.Single (on);
		Assert.Single (off);
		Assert.Equal (2, sounds.Count);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void tutorialShopForcesItsBubbleHintIntoView () {
		L.load (0, 2, c => {
			L.template.GetComponent<LevelParams> ().toOpenDoor = false;
			var trigger = Scenes.add<LevelTutorialTwo> ("shop_trigger", c, typeof(BoxCollider2D), typeof(ColliderExtension));
			trigger.GetComponent<BoxCollider2D> ().isTrigger = true;
			trigger.transform.position = new Vector3 (4.5f, 0f, 0f);
		});
		Engine.Run (0.6f);
		// Walking Bob onto the shop trigger at x 4.5 brings up "Shop Tutorial".
		L.moveBob (4.5f);
		runUntil (() => GameObject.Find ("Shop Tutorial") != null);
		var bubble = GameObject.Find ("Shop Tutorial").transform.Find ("bubble_container/bubble");
		var text = bubble.Find ("hint_text").GetComponent<tk2dTextMesh> ();
		Assert.True (bubble.Find ("graphics").gameObject.activeSelf);
		Assert.True (text.gameObject.activeSelf);
		// The localized hint holds line breaks as a backslash followed by n, so the expected text
		// swaps them for real newlines.
		Assert.Equal (LanguageManager.Instance.GetTextValue ("hint_select_skin").Replace ("\\n", "\n"), text.text);
		Engine.Run (0.6f);
		// After 0.6 seconds the hint text is fully opaque.
		Assert.Equal (1f, text.color.a, 2);
		Assert.True (bubble.parent.parent.Find ("hint_select_skin/graphics").gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void shadowBobAppearsAtOnceWhenTheLevelIsReplayed () {
		System.Action<Transform> extra = c => {
			L.template.GetComponent<LevelParams> ().toOpenDoor = false;
			var s = item<LevelBobShadow> ("bob_shadow", c);
			s.gameObject.AddComponent<Rigidbody2D> ();
			spine ("bob_skeleton_animation", s.transform);
			child ("main", child ("physics_states", s.transform).transform, typeof(Rigidbody2D));
		};
		L.play (1, 2, extra);
		// On the first play the shadow is not in its appearing animation.
		var shadow = Object.FindObjectOfType<LevelBobShadow> ();
		Assert.NotEqual ("appears", shadow.transform.FindChild ("bob_skeleton_animation").GetComponent<SkeletonAnimation> ().AnimationName);
		Engine.Run (1f);
		var scene = Application.loadedLevelName;
		// After a restart the reload flag is set, and the newly loaded shadow starts with
		// "appears".
		L.click (L.restartButton);
		L.started (scene);
		Assert.True (GlobalScenesManager.instance.isReloaded);
		shadow = Object.FindObjectOfType<LevelBobShadow> ();
		Assert.Equal ("appears", shadow.transform.FindChild ("bob_skeleton_animation").GetComponent<SkeletonAnimation> ().AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void gunFireballPassesThroughAPortalPairOverTheGroundAndPushesWilson () {
		Rigidbody2D wilson = null;
		Engine.Build (() => {
			soundObjects ();
			var level = Scenes.add ("level", Scenes.add ("scene").transform).transform;
			// The gun at x 0 aims at x 10, the ground at x 4 lies between portals at x 2 and x 6,
			// and Wilson's body sits at x 9.
			PartsScene.gun (level, 0f, 0f, 10f, 0f, "shoot");
			var portals = Scenes.add ("portals", level).transform;
			Objects2bScene.portal<LevelMagicPortal> (portals, "first", 2f);
			Objects2bScene.portal<LevelMagicPortal> (portals, "second", 6f);
			body ("ground", new Vector3 (4f, 0f, 0f), "c");
			wilson = body ("wilson", new Vector3 (9f, 0f, 0f)).transform.parent.parent.gameObject.AddComponent<Rigidbody2D> ();
		});
		frames ();
		post ("shoot");
		Engine.Run (0.5f);
		// Within 0.5 seconds the fireball has got past the ground and pushed Wilson right, and it
		// is burning away between x 8 and x 9.
		Assert.True (wilson.velocity.x > 0f);
		var ball = Object.FindObjectOfType<LevelGunFireBall> ();
		Assert.Equal ("burn_away", anim (ball));
		Assert.InRange (ball.transform.position.x, 8f, 9f);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Builds an ice cube in a wave pack with a "crash" animation, a touch zone and one collider,
	/// adding a child named "wasp(Clone)" when wasp_in is true.
	/// </summary>
	static LevelIcecube icecube (Transform pack_in, string name_in, bool wasp_in) {
		var cube = item<LevelIcecube> (name_in, pack_in);
		cube.isWithWasp = wasp_in;
		spine ("graphics", cube.transform, "crash");
		touchZone (cube.transform);
		child ("c", child ("colliders", cube.transform).transform, typeof(BoxCollider2D));
		if (wasp_in) {
			child ("wasp(Clone)", cube.transform);
		}
		return cube;
	}

	[Fact]
	public void beatenGrinchBreaksTheLastIceWithoutFreeingItsWasps () {
		var cubes = new LevelIcecube[3];
		L.load (1, 1, c => {
			L.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			grinchArena (c);
			var wave = GameObject.Find ("wave_3").transform;
			cubes[0] = icecube (wave.FindChild ("pack_1"), "icecube_crash_on_final", true);
			var pack = wave.FindChild ("pack_2");
			cubes[1] = icecube (pack, "icecube_crash_1", false);
			cubes[2] = icecube (pack, "icecube_crash_3", true);
		});
		// The first two waves end at their triggers; the last wave's first press beats the Grinch.
		foreach (var x in new[] { 40f, 50f }) {
			Engine.Run (1.1f);
			L.moveBob (x);
		}
		Engine.Run (1.1f);
		stepOn (GameObject.Find ("Grinch Button 1").GetComponent<LevelPhysicsButton> ());
		// 1.5 seconds after the press every cube has lost its collider and touch zone, and no wasp
		// object remains, though two cubes carried one.
		Engine.Run (1.5f);
		foreach (var cube in cubes) {
			Assert.False (cube.transform.FindChild ("colliders").GetChild (0).gameObject.activeSelf);
			Assert.Null (cube.transform.FindChild ("touch_zone"));
		}
		Assert.Null (GameObject.Find ("wasp(Clone)"));
		// The cubes themselves must be destroyed within another 1.5 seconds, which Unity's == null
		// detects.
		runUntil (() => cubes[0] == null && cubes[1] == null && cubes[2] == null, 1.5f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void frogEatingBobShakesTheSnowOffItsBranch () {
		LevelInteractiveAnimation snow = null;
		L.play (1, 2, c => {
			var f = frog (c, -4f);
			f.isSleep = true;
			// The frog sleeps at x -4 with its animations stubbed: sleeps, wakes, a half-second
			// rightabout, grabbed_bob and chews.
			f.graphics ().anim ("sleeps", 1f).anim ("wakes", 1f).anim ("rightabout", 0.5f).anim ("grabbed_bob", 1f).anim ("chews", 1f);
			snow = item<LevelInteractiveAnimation> ("Frog Snow", c);
			spine ("graphics", snow.transform).anim ("static_1", 1f).anim ("click_1", 1f);
			touchZone (snow.transform);
		});
		Assert.Equal ("static_1", anim (snow));
		L.moveBob (-4.6f);
		// The frog wakes before it turns and pulls Bob in.
		Engine.Run (1f);
		// The snow's click animation must start within a further second, while Bob is still
		// active.
		runUntil (() => anim (snow) == "click_1", 1f);
		Assert.True (L.bob.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}
}
