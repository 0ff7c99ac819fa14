using UnityEngine;
using static Objects1Scene;

// Builders for the platforms and portals of issue 12 (on top of Objects1Scene), and the pointer put on a world point.
public static class Objects2bScene
{
	// "<name>_group" holding "path" (a point at each x, y 0) and the platform at the first point: its ColliderExtension,
	// the "colliders" body the platform drives, "graphics" and "touch_zone"; speed 5.
	public static T platform<T> (string name_in, string[] own_in, string[] send_in, params float[] xs_in) where T : LevelMovablePlatform {
		var group = Scenes.add (name_in + "_group").transform;
		var path = child ("path", group).transform;
		foreach (var x in xs_in) {
			child ("point", path).transform.position = new Vector3 (x, 0f, 0f);
		}
		var p = item<T> (name_in, group, own_in, send_in);
		p.speed = 5f;
		p.gameObject.AddComponent<ColliderExtension> ();
		child ("colliders", p.transform, typeof(Rigidbody2D));
		spine ("graphics", p.transform);
		touchZone (p.transform);
		p.transform.position = new Vector3 (xs_in[0], 0f, 0f);
		return p;
	}

	// A portal at x: "colliders/trigger" and "graphics".
	public static T portal<T> (Transform parent_in, string name_in, float x_in, string[] own_in = null) where T : LevelMagicPortal {
		var p = item<T> (name_in, parent_in, own_in);
		zone (p.transform);
		spine ("graphics", p.transform);
		p.transform.position = new Vector3 (x_in, 0f, 0f);
		return p;
	}

	// Puts the mouse where the tk2d camera sees the world point.
	public static void pointAt (float x_in, float y_in) {
		var cam = tk2dCamera.Instance.camera;
		var k = Screen.height / (2f * cam.orthographicSize);
		var c = cam.transform.position;
		Input.SetMousePosition (new Vector3 (Screen.width / 2f + (x_in - c.x) * k, Screen.height / 2f + (y_in - c.y) * k, 0f));
	}
}
