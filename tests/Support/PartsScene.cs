using UnityEngine;
using static Scenes;

// The level pieces of the Parts tests (portal doors, triggers, skeletons, a gun), added to LevelScene's level as a
// level scene holds them, and the menu's music controller.
public static class PartsScene
{
	// The main menu's music controller; Master Audio keeps it across scene loads.
	public static GameMusicController_new playlist () {
		var music = GameMusicController_new.GetI ();
		Object.DontDestroyOnLoad (music);
		return music;
	}

	// Placed once its children are added, since a child keeps its world position when parented.
	static T at<T> (T c_in, float x_in, float y_in) where T : Component {
		c_in.transform.position = new Vector3 (x_in, y_in, 0f);
		return c_in;
	}

	// A trigger relayed by ColliderExtension, first child of "colliders".
	static Transform colliders (Transform parent_in, float size_in = 1f) {
		var t = add ("colliders", parent_in).transform;
		var trigger = add<BoxCollider2D> ("trigger", t, typeof(ColliderExtension));
		trigger.isTrigger = true;
		trigger.size = new Vector2 (size_in, size_in);
		return t;
	}

	// A portal door (LevelEnterExit + LevelDoorPortal) named "first" or "second"; Bob walking right enters a left one.
	public static LevelEnterExit portalDoor (Transform parent_in, string name_in, float x_in, bool isLeft_in) {
		var door = LevelScene.item<LevelEnterExit> (name_in, parent_in);
		add ("lock", colliders (door.transform));
		add<SkeletonAnimation> ("graphics", door.transform);
		add ("mask", door.transform);
		add ("pointer", door.transform);
		door.isPortal = true;
		door.isLeft = isLeft_in;
		door.gameObject.AddComponent<LevelDoorPortal> ();
		return at (door, x_in, 0f);
	}

	public static LevelTrigger trigger (Transform parent_in, string name_in, float x_in) {
		var trigger = LevelScene.item<LevelTrigger> (name_in, parent_in);
		colliders (trigger.transform);
		return at (trigger, x_in, 0f);
	}

	public static LevelSkeleton skeleton (Transform parent_in, string name_in, float x_in, bool isKinematic_in) {
		var skeleton = LevelScene.item<LevelSkeleton> (name_in, parent_in);
		skeleton.gameObject.AddComponent<Rigidbody2D> ().isKinematic = isKinematic_in;
		add<SkeletonAnimation> ("graphics", skeleton.transform);
		return at (skeleton, x_in, 0f);
	}

	// A gun under "guns", fired by fireEvent_in, aiming at its fireball point.
	public static LevelRotatedGun gun (Transform parent_in, float x_in, float y_in, float pointX_in, float pointY_in, string fireEvent_in) {
		var gun = at (LevelScene.item<LevelRotatedGun> ("gun", add ("guns", parent_in).transform, new[] { fireEvent_in }), x_in, y_in);
		gun.fireballPoint = at (add ("fireball_point", gun.transform).transform, pointX_in, pointY_in).gameObject;
		gun.fireball = Resources.Load ("tests/gun_fireball") as GameObject;
		return gun;
	}

	// The gun's fireball prefab.
	[ResourcePath ("tests/gun_fireball")]
	static Object gunFireball () {
		var go = add ("gun_fireball", null, typeof(Rigidbody2D), typeof(LevelItem));
		colliders (go.transform, 0.3f);
		add<SkeletonAnimation> ("graphics", go.transform);
		add<ParticleSystem> ("fire_on_the_ground", go.transform).gameObject.SetActive (false);
		go.AddComponent<LevelGunFireBall> ();
		return go;
	}
}
