using System;
using System.Collections.Generic;
using UnityEngine;

// Builders for the level objects of issue 11: LevelItem events, named children, trigger zones, touch zones and
// a record of posted notifications.
public static class Objects1Scene
{
	// A level object as a scene holds it (LevelScene.item), at its parent's place.
	public static T item<T> (string name_in, Transform parent_in = null, string[] own_in = null, string[] send_in = null) where T : Component {
		var t = LevelScene.item<T> (name_in, parent_in, own_in, send_in);
		t.transform.localPosition = Vector3.zero;
		return t;
	}

	// The animation playing on a child skeleton ("graphics" unless named).
	public static string anim (Component c_in, string child_in = "graphics") {
		return c_in.transform.FindChild (child_in).GetComponent<SkeletonAnimation> ().AnimationName;
	}

	// A child at its parent's place (Scenes.add keeps the world position, the origin).
	public static GameObject child (string name_in, Transform parent_in, params Type[] components_in) {
		var go = Scenes.add (name_in, parent_in, components_in);
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static SkeletonAnimation spine (string name_in, Transform parent_in, string animation_in = null) {
		var sa = child (name_in, parent_in).AddComponent<SkeletonAnimation> ();
		sa.AnimationName = animation_in;
		return sa;
	}

	// Gives the skeleton's data the animation (duration, then event name/time pairs); other names then do not exist.
	public static SkeletonAnimation anim (this SkeletonAnimation sa_in, string name_in, float duration_in, params object[] events_in) {
		var a = new Spine.Animation (name_in, duration_in);
		for (var i = 0; i < events_in.Length; i += 2) {
			a.AddEvent ((float)events_in[i + 1], (string)events_in[i]);
		}
		sa_in.skeletonDataAsset.GetSkeletonData (false).animations.Add (a);
		return sa_in;
	}

	// "colliders/<name>": a ColliderExtension on a trigger box.
	public static ColliderExtension zone (Transform parent_in, string name_in = "trigger", float size_in = 1f) {
		var colliders = parent_in.FindChild ("colliders") ?? child ("colliders", parent_in).transform;
		var zone = child (name_in, colliders).AddComponent<ColliderExtension> ();
		var box = zone.gameObject.AddComponent<BoxCollider2D> ();
		box.isTrigger = true;
		box.size = new Vector2 (size_in, size_in);
		return zone;
	}

	// "touch_zone": the clickable part (tk2dUIItem, UI_TouchClickZone, BoxCollider).
	public static tk2dUIItem touchZone (Transform parent_in) {
		return child ("touch_zone", parent_in, typeof(BoxCollider), typeof(UI_TouchClickZone)).AddComponent<tk2dUIItem> ();
	}

	// A body whose collider sits two levels below it, as level objects hold theirs: <name>/colliders/<collider>.
	public static Collider2D body (string name_in, Vector3 at_in, string collider_in = "main", Transform parent_in = null) {
		var root = child (name_in, parent_in);
		root.transform.position = at_in;
		var c = child (collider_in, child ("colliders", root.transform).transform).AddComponent<BoxCollider2D> ();
		c.size = new Vector2 (0.3f, 0.3f);
		return c;
	}

	// Places the object and lets a fixed step report what it now overlaps.
	public static void moveTo (Component c_in, float x_in, float y_in) {
		c_in.transform.position = new Vector3 (x_in, y_in, c_in.transform.position.z);
		Engine.Frame (0.02f);
	}

	// Everything posted under the name, in order (delivered posts only).
	public static List<UnityEngine.Object> listen (string name_in) {
		var got = new List<UnityEngine.Object> ();
		NotificationCenter.getI.addCallback (name_in, s => got.Add (s));
		return got;
	}

	public static List<string> sounds {
		get {
			var es = GameObject.Find ("EventSounds");
			return es == null ? new List<string> () : es.GetComponent<EventSounds> ().receivedEvents;
		}
	}
}
