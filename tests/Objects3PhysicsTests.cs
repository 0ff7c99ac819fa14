/*
 * Checks physics-driven level objects: plain and temporary physics objects, a breakable stone, a
 * magic bridge block, a swapping block pair, the bombs and ticket generators, the ant with its tap
 * area, and the wears bowl. Most facts build one object with its graphics, touch zones and
 * collider children. They then press zones, post events or push bodies downward and watch
 * isKinematic, animation names, collider activity and sounds. The physics<T> helper makes objects
 * that start kinematic and have their own GameObject as rigidbodyObject.
 */
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;
using static Objects3Scene;

public class Objects3PhysicsTests : GameTest
{
	/// <summary>
	/// Creates the component and points LevelItem.rigidbodyObject at the same GameObject. It then
	/// adds a Rigidbody2D that starts kinematic and returns the LevelItem, so callers can read
	/// rigidbody2D directly.
	/// </summary>
	static LevelItem physics<T> (string name_in, string[] own_in, string[] send_in = null) where T : LevelPhysicsObject {
		var o = item<T> (name_in, null, own_in, send_in);
		var li = o.GetComponent<LevelItem> ();
		li.rigidbodyObject = o.gameObject;
		o.gameObject.AddComponent<Rigidbody2D> ().isKinematic = true;
		return li;
	}

	[Fact]
	public void physicsObjectTurnsDynamicAndKinematicOnItsEvents () {
		LevelItem box = null;
		Engine.Build (() => box = physics<LevelPhysicsObject> ("box", new[] { "drop", "hold" }, new[] { "dropped" }));
		frames ();
		var dropped = listen ("dropped");
		post ("drop");
		// The drop turns the body dynamic and sends "dropped" once, at the moment of the post.
		Assert.False (box.rigidbody2D.isKinematic);
		Assert.Single (dropped);
		post ("hold");
		Assert.True (box.rigidbody2D.isKinematic);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void temporaryObjectFallsAfterStayTimeOrWhenBobLeaves () {
		LevelItem stay = null, leave = null;
		Transform bob = null;
		Engine.Build (() => {
			stay = physics<LevelTemporaryPhysiscsObject> ("stay", new string[0]);
			leave = physics<LevelTemporaryPhysiscsObject> ("leave", new string[0]);
			foreach (var o in new[] { stay, leave }) {
				o.GetComponent<LevelTemporaryPhysiscsObject> ().stayTime = 2f;
				// Each object gets a zone child, which Bob's moves enter and leave.
				zone (o.transform);
			}
			leave.at (10f, 0f);
			bob = Objects3Scene.bob (-5f);
		});
		frames ();
		moveTo (bob, 0f, 0f);
		// With stayTime 2, the body is still kinematic after 1.5 seconds but dynamic after 2.1.
		Engine.Run (1.5f);
		Assert.True (stay.rigidbody2D.isKinematic);
		Engine.Run (0.6f);
		Assert.False (stay.rigidbody2D.isKinematic);
		// At x 10 Bob stands on "leave" for only 0.5 seconds, under its stayTime, so it is still
		// held.
		moveTo (bob, 10f, 0f);
		Engine.Run (0.5f);
		Assert.True (leave.rigidbody2D.isKinematic);
		moveTo (bob, 20f, 0f);
		// Leaving the zone drops the object at once, before its stayTime has passed.
		Assert.False (leave.rigidbody2D.isKinematic);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void breakableStoneBreaksOnTapThenPostsAndGoes () {
		LevelBreakableStone stone = null;
		Engine.Build (() => {
			soundObjects ();
			stone = item<LevelBreakableStone> ("stone", null, null, new[] { "stone_broken" });
			stone.gameObject.AddComponent<Rigidbody2D> ();
			spine ("graphics", stone.transform);
			touchZone (stone.transform);
			// The single "c" collider under "colliders" is the solid body that breaking turns off.
			Scenes.add ("c", Scenes.add ("colliders", stone.transform).transform, typeof(BoxCollider2D));
		});
		frames ();
		var broken = listen ("stone_broken");
		var body = stone.transform.FindChild ("colliders").GetChild (0).gameObject;
		stone.transform.FindChild ("touch_zone").press ();
		Assert.Equal ("click_1", stone.graphics ().AnimationName);
		Assert.False (body.activeSelf);
		// The collider goes at the tap, but "stone_broken" is posted only after the 1.1-second run
		// and the stone is then destroyed.
		Assert.Empty (broken);
		Engine.Run (1.1f);
		Assert.Single (broken);
		Assert.True (stone == null);
		Assert.Equal (new[] { "Stone_Destroy" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void magicBlockFliesSpinningToItsPlaceOnceAndBecomesSolid () {
		LevelMagicBlock block = null;
		Engine.Build (() => {
			soundObjects ();
			var bridge = Scenes.add ("bridge").transform;
			Scenes.add ("target_position", bridge).transform.position = new Vector3 (5f, 1f, 0f);
			block = item<LevelMagicBlock> ("block", bridge, null, new[] { "piece_taken" });
			spine ("graphics", block.transform);
			touchZone (block.transform);
			Scenes.add ("c", Scenes.add ("colliders", block.transform).transform, typeof(BoxCollider2D));
		});
		frames ();
		var taken = listen ("piece_taken");
		var col = block.GetComponentInChildren<BoxCollider2D> ();
		// The block is not solid while it waits to be taken.
		Assert.False (col.enabled);
		block.transform.FindChild ("touch_zone").press ();
		Assert.Single (taken);
		frames (10);
		// Ten frames in, the block is rotated and its collider is still off.
		Assert.NotEqual (0f, block.transform.rotation.eulerAngles.z);
		Assert.False (col.enabled);
		runUntil (() => col.enabled, 2f);
		// It finishes exactly on "target_position" with no rotation. Because the touch zone is
		// removed, it cannot be tapped again.
		Assert.Equal (new Vector3 (5f, 1f, 0f), block.transform.position);
		Assert.Equal (0f, block.transform.rotation.eulerAngles.z, 3);
		Assert.Null (block.transform.FindChild ("touch_zone"));
		Assert.Equal (new[] { "PartBridge_Select", "PartBridge_Set" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void blockPairSwapsOnTapOnceUnlocked () {
		LevelBlockDisappear first = null, second = null;
		Engine.Build (() => {
			soundObjects ();
			var pair = Scenes.add ("pair").transform;
			first = item<LevelBlockDisappear> ("first", pair, new[] { "unlock" }, new[] { "swapped" });
			// Only "first" has isBLock set, and the tap before "unlock" is posted must not swap.
			first.isBLock = true;
			second = item<LevelBlockDisappear> ("second", pair);
			foreach (var b in new[] { first, second }) {
				spine ("graphics", b.transform);
				touchZone (b.transform);
				Scenes.add ("c", Scenes.add ("colliders", b.transform).transform, typeof(BoxCollider2D));
			}
		});
		frames ();
		var swapped = listen ("swapped");
		System.Func<LevelBlockDisappear, GameObject> solid = b => b.transform.FindChild ("colliders").GetChild (0).gameObject;
		Assert.Equal (new[] { "unit_has", "no_unit" }, new[] { first.graphics ().AnimationName, second.graphics ().AnimationName });
		first.transform.FindChild ("touch_zone").press ();
		Assert.Empty (swapped);
		post ("unlock");
		first.transform.FindChild ("touch_zone").press ();
		Assert.Single (swapped);
		// During the swap only the block that appears is solid.
		Assert.Equal (new[] { "disappears", "appears" }, new[] { first.graphics ().AnimationName, second.graphics ().AnimationName });
		Assert.False (solid (first).activeSelf);
		Assert.True (solid (second).activeSelf);
		Engine.Run (1.1f);
		Assert.Equal (new[] { "no_unit", "unit_has" }, new[] { first.graphics ().AnimationName, second.graphics ().AnimationName });
		// Tapping "second" starts the swap back, so "first" becomes visible and appears again.
		second.transform.FindChild ("touch_zone").press ();
		Assert.True (first.isVisible);
		Assert.Equal ("appears", first.graphics ().AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void bombsGeneratorDropsTheBombOnceAndRearmsWhenItComesBack () {
		LevelBombsGenerator gen = null;
		Rigidbody2D bomb = null;
		LevelLever lever = null;
		Engine.Build (() => {
			soundObjects ();
			gen = item<LevelBombsGenerator> ("bombs");
			spine ("graphics", gen.transform);
			trigger ("trigger", 0f, -3f, gen.transform);
			lever = item<LevelLever> ("lever", gen.transform);
			lever.gameObject.AddComponent<UI_TouchClickZone> ();
			lever.gameObject.AddComponent<tk2dUIItem> ();
			Scenes.add ("graphics", lever.transform);
			bomb = rigid ("bomb", 0f, 0f, gen.transform);
		});
		frames ();
		lever.press ();
		// The first press drops the bomb and opens the generator, and the lever is then inactive.
		Assert.False (bomb.isKinematic);
		Assert.Equal ("open", gen.graphics ().AnimationName);
		Assert.False (lever.isActive);
		lever.press ();
		// A press while the lever is inactive does not flip it; 0.4 seconds later it is active
		// again and isLeft is true.
		Assert.False (lever.isLeft);
		Engine.Run (0.4f);
		Assert.True (lever.isActive);
		Assert.True (lever.isLeft);
		bomb.velocity = new Vector2 (0f, -10f);
		runUntil (() => bomb.isKinematic, 1f);
		// The bomb is caught at y 0.2 to 0.3 and then brought back to exactly y 0.
		Assert.InRange (bomb.transform.position.y, 0.2f, 0.3f);
		runUntil (() => bomb.transform.position.y == 0f, 1f);
		Engine.Run (1.1f);
		// The generator closes after the bomb returns, and the next press drops the bomb again.
		Assert.Equal ("close", gen.graphics ().AnimationName);
		lever.press ();
		Assert.False (bomb.isKinematic);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void ticketGeneratorReleasesTheTicketWhenReadyAndRegeneratesIt () {
		LevelTicketGenerator gen = null;
		BaseUIItem button = null;
		Rigidbody2D ticket = null;
		Engine.Build (() => {
			soundObjects ();
			gen = item<LevelTicketGenerator> ("tickets");
			spine ("graphics", gen.transform);
			zone (gen.transform).transform.position = new Vector3 (0f, -3f, 0f);
			button = Objects3Scene.button ("button", gen.transform);
			button.isReturnButton = true;
			Scenes.add ("generation_point", gen.transform).transform.position = new Vector3 (0f, 2f, 0f);
			// The ticket starts away at (8, 8); after the first frames it must sit at the
			// generation point (0, 2), kinematic and hidden.
			ticket = rigid ("ticket", 8f, 8f, null, false);
			ticket.gameObject.AddComponent<LevelItem> ().rigidbodyObject = ticket.gameObject;
			Scenes.add ("graphics", ticket.transform);
		});
		frames ();
		var look = ticket.transform.FindChild ("graphics").gameObject;
		Assert.True (ticket.isKinematic);
		Assert.False (look.activeSelf);
		Assert.Equal (new Vector3 (0f, 2f, 0f), ticket.transform.position);
		// A press right at the start does not release the ticket; a press after 1.1 seconds does.
		button.press ();
		Assert.True (ticket.isKinematic);
		Engine.Run (1.1f);
		button.press ();
		Assert.False (ticket.isKinematic);
		Assert.True (look.activeSelf);
		ticket.velocity = new Vector2 (0f, -10f);
		// Reaching the zone at y -3 sends the ticket back to (0, 2), kinematic and hidden again.
		runUntil (() => ticket.isKinematic, 1f);
		Assert.Equal (new Vector3 (0f, 2f, 0f), ticket.transform.position);
		Assert.False (look.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void antWalksToATapInItsAreaUnlessSomethingSolidIsThere () {
		LevelAnt ant = null;
		LevelAntArea area = null;
		Engine.Build (() => {
			soundObjects ();
			var level = Scenes.add ("level_container").transform;
			ant = item<LevelAnt> ("ant(Clone)", level, new[] { "joy", "on", "off" });
			ant.customAnimName = "ant_joyful";
			spine ("graphics", ant.transform);
			Scenes.add ("circle", ant.transform, typeof(Rigidbody2D));
			area = item<LevelAntArea> ("area", level);
			area.gameObject.AddComponent<UI_TouchClickZone> ();
			area.gameObject.AddComponent<BoxCollider> ();
			area.gameObject.AddComponent<tk2dUIItem> ();
			zone (area.transform, "area", 8f);
			// The wall at x -2 is the solid thing that blocks the first tap, at (-2, 1).
			rigid ("wall", -2f, 0f, level);
		});
		frames ();
		Input.SetMousePosition (screen (-2f, 1f));
		area.press ();
		Assert.Equal ("statics", ant.graphics ().AnimationName);
		Input.SetMousePosition (screen (3f, 1f));
		area.press ();
		frames ();
		Assert.Equal ("go", ant.graphics ().AnimationName);
		// A tap at (3, 1) starts the walk: the ant plays "go", moves at x velocity 100, and a flag
		// is placed at (3, -0.4, -1).
		Assert.Equal (100f, ant.circle.velocity.x);
		var flag = GameObject.Find ("ant_flag(Clone)");
		Assert.Equal (new Vector3 (3f, -0.4f, -1f), flag.transform.position);
		// Putting the ant on the flag's x stops it within two frames and removes the flag.
		ant.transform.position = new Vector3 (3f, 0f, 0f);
		frames (2);
		Assert.Equal ("statics", ant.graphics ().AnimationName);
		Assert.Equal (0f, ant.circle.velocity.x);
		Assert.True (flag == null);
		post ("joy");
		// "joy" plays the animation named in customAnimName.
		Assert.Equal ("ant_joyful", ant.graphics ().AnimationName);
		post ("off");
		// "off" disables the area's BoxCollider.
		Assert.False (area.GetComponent<BoxCollider> ().enabled);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void wearsBowlStopsAtEachTriggerWhileTheClothesDrop () {
		Rigidbody2D bowl = null, vacuum = null;
		Engine.Build (() => {
			soundObjects ();
			bowl = rigid ("bowl", 0f, 0f, null, false);
			bowl.gameObject.AddComponent<LevelItem> ();
			bowl.gameObject.AddComponent<LevelWearsBowl> ();
			for (var i = 1; i <= 3; i++) {
				// The triggers sit at y -2, -4 and -6, so the falling bowl reaches wear1_trigg
				// first.
				trigger ("wear" + i + "_trigg", 0f, -2f * i);
				spine ("graphics", Scenes.add ("wear" + i).transform);
			}
			trigger ("OffVacuum_Trigger", 10f, -2f);
			vacuum = rigid ("Vacuum", 10f, 0f, null, false);
		});
		frames ();
		bowl.velocity = vacuum.velocity = new Vector2 (0f, -10f);
		// The first trigger holds the bowl kinematic and makes wear1 play "drops", while wear2
		// plays nothing yet.
		runUntil (() => bowl.isKinematic, 1f);
		Assert.Equal ("drops", GameObject.Find ("wear1").transform.graphics ().AnimationName);
		Assert.Null (GameObject.Find ("wear2").transform.graphics ().AnimationName);
		// The vacuum meets "OffVacuum_Trigger" at (10, -2) and is held with its colliders turned
		// off.
		Assert.True (vacuum.isKinematic);
		Assert.False (vacuum.transform.FindChild ("colliders").gameObject.activeSelf);
		Engine.Run (0.5f);
		// The bowl is released again within 0.5 seconds.
		Assert.False (bowl.isKinematic);
		// Held still while kinematic; the gravity the stand-in lacks takes it down again.
		bowl.velocity = new Vector2 (0f, -10f);
		runUntil (() => bowl.isKinematic, 1f);
		Assert.Equal ("drops", GameObject.Find ("wear2").transform.graphics ().AnimationName);
		Assert.Equal (new[] { "pants_fall", "pants_fall" }, sounds);
		Assert.Empty (Engine.Exceptions);
	}
}
