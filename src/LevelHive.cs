/*
 * Waits for bob's "sensor" collider to enter the hive trigger. It then plays "fly_from_the_hive"
 * once, switches to looping "statics" when that completes, and spawns one wasp prefab at each
 * child of "wasp_positions" under "level_container". The z values -16, -20 and -21 set the depth
 * order of the hive, bob and the wasps.
 */
using UnityEngine;
using Spine;

public class LevelHive : LevelObject {

	[HideInInspector]
	public SkeletonAnimation graphix;

	[HideInInspector]
	public ColliderExtension colliderExtension;

	[HideInInspector]
	public GameObject waspPositions;	

	BobController bob;

	public override void configurate(){
		base.configurate();


		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();

		waspPositions = transform.FindChild("wasp_positions").gameObject;

		colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;

	}

	void onTriggerEnter2D(Collider2D collider_in){		
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob"){
			// Unsubscribes at once, so the attack starts only once.
			colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;
			eatBob();
		}
	}

	void eatBob(){				
		PlaySound("Bee_FlyingOutFromHive");
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -16);
		GameObject _bob = GameObject.Find("bob");
		_bob.transform.position = new Vector3(_bob.transform.position.x, _bob.transform.position.y, -20);
		changeState("fly_from_the_hive", false);
		// Added after changeState restarts the animation. addWasps removes it first, so wasps are
		// spawned only once.
		graphix.state.Complete += addWasps;		
	}

	void addWasps(Spine.AnimationState state, int trackIndex, int loopCount){
		graphix.state.Complete -= addWasps;
		changeState("statics");
		GameObject prefab = Resources.Load("prefabs/level/wasp") as GameObject;		
		for(int i = 0; i < waspPositions.transform.childCount; i++){
			GameObject obj = Instantiate(prefab) as GameObject;
			// Parenting to "level_container" rather than the hive places each wasp directly in the
			// level.
			obj.transform.parent = GameObject.Find("level_container").transform;
			obj.transform.position = waspPositions.transform.GetChild(i).position;
			obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, -21);
		}			
	}
	
	/// <summary>
	/// Skips the change when the animation is already playing, unless isHard is set. The graphics
	/// are deactivated around Reset, and flipX is saved and restored because Reset rebuilds the
	/// skeleton.
	/// </summary>
	void changeState(string name_in, bool isLoop_in = true, bool isHard = false){
		if(graphix.AnimationName == name_in && !isHard){
			return;
		}
		graphix.gameObject.SetActive(false);
		bool flip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flip;
		graphix.gameObject.SetActive(true);
	}


}
