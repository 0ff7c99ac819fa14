using System;
using UnityEngine;
using static Objects1Scene;

// Builders for the level objects of issue 12 (on top of Objects1Scene): the sound objects, Bob's sensor, tiled doors,
// physics buttons and breaking bridges as their prefabs hold them.
public static class Objects2Scene
{
	// The persistent sound objects SoundsManager looks up by name.
	public static void soundObjects () {
		Scenes.add<SoundsManager> ("MasterAudio");
		Scenes.add<EventSounds> ("EventSounds");
	}

	public static void post (string name_in) {
		NotificationCenter.getI.postNotification (name_in);
	}

	// Bob as the triggers see him: "bob" (inside the level) with his "sensor" box.
	public static BoxCollider2D sensor (Vector3 at_in) {
		var bob = Scenes.add ("bob", Scenes.add ("level").transform);
		var s = Scenes.add<BoxCollider2D> ("sensor", bob.transform);
		s.isTrigger = true;
		s.size = new Vector2 (0.8f, 0.8f);
		bob.transform.position = at_in;
		return s;
	}

	// A tiled door 100 wide that is 200 high closed and 0 high open, moving in 1 s; "door/colliders/c" 1 wide.
	public static T tiledDoor<T> (string name_in, bool opened_in, params string[] own_in) where T : LevelTiledDoor {
		var d = item<T> (name_in, null, own_in);
		d.isOpened = opened_in;
		d.dimensionsOpenX = d.dimensionsCloseX = 100f;
		d.dimensionsOpenY = 0f;
		d.dimensionsCloseY = 200f;
		d.completeTime = 1f;
		var door = Scenes.add ("door", d.transform).transform;
		Scenes.add<tk2dTiledSprite> ("graphics", door);
		Scenes.add ("c", Scenes.add ("colliders", door).transform, typeof(BoxCollider2D));
		return d;
	}

	public static Vector2 size (this LevelTiledDoor d_in) {
		return d_in.transform.FindChild ("door").FindChild ("graphics").GetComponent<tk2dTiledSprite> ().dimensions;
	}

	// A physics button: "colliders/trigger" and the "graphics" sprite animator.
	public static LevelPhysicsButton button (string name_in, bool return_in, params string[] send_in) {
		var b = item<LevelPhysicsButton> (name_in, null, null, send_in);
		b.isReturnButton = return_in;
		zone (b.transform);
		Scenes.add<tk2dSpriteAnimator> ("graphics", b.transform);
		return b;
	}

	// A breaking bridge with its trigger box, "graphics" and one plank under "colliders".
	public static LevelBreakingBridge bridge () {
		var b = item<LevelBreakingBridge> ("bridge");
		b.gameObject.AddComponent<ColliderExtension> ();
		b.gameObject.AddComponent<BoxCollider2D> ().isTrigger = true;
		spine ("graphics", b.transform);
		Scenes.add ("plank", Scenes.add ("colliders", b.transform).transform, typeof(BoxCollider2D));
		return b;
	}

	// Two electricity switches "first" and "second" under "current", each with its graphics playing animation_in.
	public static LevelSwitchElectricity[] currentPair (string animation_in, string[] firstOwn_in, string[] firstSend_in, string[] secondOwn_in = null, string[] secondSend_in = null) {
		soundObjects ();
		var parent = Scenes.add ("current").transform;
		var pair = new[] {
			item<LevelSwitchElectricity> ("first", parent, firstOwn_in, firstSend_in),
			item<LevelSwitchElectricity> ("second", parent, secondOwn_in, secondSend_in)
		};
		foreach (var c in pair) {
			spine ("graphics", c.transform, animation_in);
			zone (c.transform);
		}
		return pair;
	}
}
