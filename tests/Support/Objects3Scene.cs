using UnityEngine;
using static Objects1Scene;

// Builders for the level objects of issue 13 (on top of Objects1Scene/Objects2Scene): buttons, triggers and bodies
// as their prefabs hold them, and screen points for taps.
public static class Objects3Scene
{
	// A BaseUIItem button with an animated "graphics" skeleton.
	public static BaseUIItem button (string name_in, Transform parent_in = null, params string[] send_in) {
		var b = item<BaseUIItem> (name_in, parent_in, null, send_in.Length > 0 ? send_in : null);
		b.gameObject.AddComponent<BoxCollider> ();
		b.gameObject.AddComponent<UI_TouchClickZone> ();
		b.gameObject.AddComponent<tk2dUIItem> ();
		b.isAnimated = true;
		spine ("graphics", b.transform);
		return b;
	}

	public static void press (this Component c_in) {
		c_in.GetComponent<tk2dUIItem> ().SimulateClick ();
	}

	// Places the object with its children (a child is made at the origin and keeps its world place when parented).
	public static T at<T> (this T c_in, float x_in, float y_in) where T : Component {
		c_in.transform.position = new Vector3 (x_in, y_in, 0f);
		return c_in;
	}

	// Bob as the triggers see him: "bob" (inside "level") with his "sensor" box and a body that can be kicked.
	public static Transform bob (float x_in) {
		var bob = Scenes.add<Rigidbody2D> ("bob", Scenes.add ("level").transform);
		var s = Scenes.add<BoxCollider2D> ("sensor", bob.transform);
		s.isTrigger = true;
		s.size = new Vector2 (0.8f, 0.8f);
		return bob.at (x_in, 0f).transform;
	}

	// A LevelTrigger with its "colliders/trigger" box, at x, y.
	public static LevelTrigger trigger (string name_in, float x_in, float y_in, Transform parent_in = null, float size_in = 1f) {
		var t = item<LevelTrigger> (name_in, parent_in);
		zone (t.transform, "trigger", size_in);
		return t.at (x_in, y_in);
	}

	// A moving body: name/colliders/c (0.3 wide) with a Rigidbody2D on the root (kinematic unless told).
	public static Rigidbody2D rigid (string name_in, float x_in, float y_in, Transform parent_in = null, bool kinematic_in = true) {
		var rb = Scenes.add<Rigidbody2D> (name_in, parent_in);
		rb.isKinematic = kinematic_in;
		Scenes.add<BoxCollider2D> ("c", Scenes.add ("colliders", rb.transform).transform).size = new Vector2 (0.3f, 0.3f);
		return rb.at (x_in, y_in);
	}

	// The screen point (1920x1080, camera at the origin, orthographic size 5) over world x, y.
	public static Vector3 screen (float x_in, float y_in) {
		return new Vector3 (960f + x_in * 108f, 540f + y_in * 108f, 0f);
	}

	public static SkeletonAnimation graphics (this Component c_in) {
		return c_in.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
	}

	// A message a tk2d button or the UI sends by name (SendMessage), received by the script's own method.
	public static void message (this Component c_in, string method_in) {
		c_in.GetType ().GetMethod (method_in, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke (c_in, null);
	}

	// level_template with its LevelParams (stars and puzzle of the current level) and the sound objects.
	public static LevelParams levelParams () {
		Objects2Scene.soundObjects ();
		var p = Scenes.add<LevelParams> ("level_template");
		p.bobBeginOnEnter = false;
		return p;
	}

	// A physics button ("colliders/trigger", "graphics" animator) at x, y, with a free box "<name>_box" far off to press it.
	public static LevelPhysicsButton physicsButton (string name_in, Transform parent_in, float x_in, float y_in = 0f) {
		var b = item<LevelPhysicsButton> (name_in, parent_in);
		zone (b.transform);
		Scenes.add<tk2dSpriteAnimator> ("graphics", b.transform);
		rigid (name_in + "_box", x_in + 100f, y_in, null, false);
		return b.at (x_in, y_in);
	}

	// Puts the button's box on it.
	public static void stepOn (LevelPhysicsButton b_in) {
		moveTo (GameObject.Find (b_in.name + "_box").transform, b_in.transform.position.x, b_in.transform.position.y);
	}

	// A frog as its prefab holds it: body, "graphics", "sensor" and "circle", under parent_in.
	public static LevelFrog frog (Transform parent_in, float x_in) {
		var f = item<LevelFrog> ("frog", parent_in);
		f.gameObject.AddComponent<Rigidbody2D> ();
		f.gameObject.AddComponent<BoxCollider2D> ();
		spine ("graphics", f.transform);
		child ("sensor", f.transform, typeof(ColliderExtension)).AddComponent<BoxCollider2D> ().isTrigger = true;
		child ("circle", f.transform, typeof(Rigidbody2D));
		return f.at (x_in, 0f);
	}

	// Bob wears the skin and the game runs signed in to Steam, where achievements are unlocked.
	public static void steamWith (string skin_in) {
		Steamworks.SteamAPI.initSucceeds = true;
		SavesManager.getI.setCurrentSkin (skin_in);
	}

	public static bool achieved (string id_in) {
		return AchievementsManager.instance.localAchievementComplete (id_in);
	}

	// A falling object as the boss wave prefabs hold it, inactive as a template: root with "shadow" and the
	// falling child (own event, "graphics", "colliders/trigger" and "colliders/physics", kinematic body).
	public static GameObject faller<T> (string name_in, string child_in, Transform parent_in, string own_in, string send_in = null) where T : Component {
		var root = Scenes.add (name_in, parent_in);
		Scenes.add<tk2dSprite> ("shadow", root.transform);
		var f = item<T> (child_in, root.transform, new[] { own_in }, send_in == null ? null : new[] { send_in });
		f.gameObject.AddComponent<Rigidbody2D> ().isKinematic = true;
		spine ("graphics", f.transform);
		zone (f.transform);
		Scenes.add<BoxCollider2D> ("physics", f.transform.FindChild ("colliders"));
		Scenes.add<ParticleSystem> ("fire_on_the_ground", f.transform).gameObject.SetActive (false);
		root.SetActive (false);
		return root;
	}

	// A wide static box <name>/colliders/<collider> at height y: the "ground", or the "sky" rockets leave through.
	public static void strip (string name_in, float y_in, string collider_in = "c", bool trigger_in = false) {
		var c = Scenes.add<BoxCollider2D> (collider_in, Scenes.add ("colliders", Scenes.add (name_in).transform).transform);
		c.size = new Vector2 (40f, 1f);
		c.isTrigger = trigger_in;
		c.transform.parent.parent.gameObject.transform.position = new Vector3 (0f, y_in, 0f);
	}

	// The Grinch's arena as its level holds it: "grinch_arena" with the boss and its "door", "Grinch Button 1-3", "wave_1-3"
	// (wave 3 with "pack_1" and "pack_2"), both bumblebees, the wave-end triggers at x 40 and 50 and a
	// "portal_container" of the portals "first", "second" and "third".
	public static LevelGrinchBoss grinchArena (Transform parent_in) {
		var arena = Scenes.add ("grinch_arena", parent_in).transform;
		var grinch = item<LevelGrinchBoss> ("grinch", arena);
		spine ("graphics", grinch.transform);
		Objects2Scene.tiledDoor<LevelTiledDoorSwitch> ("door", false).transform.parent = arena;
		for (var i = 1; i <= 3; i++) {
			physicsButton ("Grinch Button " + i, parent_in, 10f * i);
			Scenes.add ("wave_" + i, parent_in);
		}
		Scenes.add ("pack_1", GameObject.Find ("wave_3").transform);
		Scenes.add ("pack_2", GameObject.Find ("wave_3").transform);
		Scenes.add ("Bumblebee One", parent_in);
		Scenes.add ("Bumblebee Two", parent_in);
		trigger ("First Wave Ended Trigger", 40f, 0f, parent_in);
		trigger ("Second Wave Ended Trigger", 50f, 0f, parent_in);
		var portals = Scenes.add ("portal_container", parent_in).transform;
		foreach (var name in new[] { "first", "second", "third" }) {
			item<LevelPortal> (name, portals);
		}
		return grinch;
	}

	// Gravity the stand-in physics lacks: every dynamic body of T that is not moving falls.
	public static void fall<T> () where T : Component {
		foreach (var t in UnityEngine.Object.FindObjectsOfType<T> ()) {
			var rb = t.GetComponent<Rigidbody2D> ();
			if (!rb.isKinematic && rb.velocity.y == 0f) {
				rb.velocity = new Vector2 (0f, -20f);
			}
		}
	}
}
