/*
 * Holds an ice cube frozen on its first frame. A tap plays the break animation, disables the
 * collider, frees any wasp inside, and destroys the cube when the animation completes.
 */
using UnityEngine;
using Spine;

public class LevelIcecube : LevelObject{

	public bool isWithWasp;

	tk2dUIItem touchZone;
	SkeletonAnimation skeletonGraphics;

	public override void configurate(){
		base.configurate();

		skeletonGraphics = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		skeletonGraphics.timeScale = 0;
		skeletonGraphics.Reset();
		
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += breakIcecube;
	}

	public void breakIcecube(){
		// The touch zone is destroyed first, so further taps cannot trigger the break again.
		Destroy(transform.FindChild("touch_zone").gameObject);		
		if(touchZone != null){
			touchZone.OnDown -= breakIcecube;
		}			
		skeletonGraphics.state.Complete += removeIcecube;
		skeletonGraphics.timeScale = 1;		
		transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);	

		if(isWithWasp){
			// The wasp must be a child named "wasp(Clone)". It is reparented so it survives the
			// cube's Destroy, moved 1 unit toward the camera, and unfrozen.
			LevelWasp wasp = transform.FindChild("wasp(Clone)").GetComponent<LevelWasp>();			
			wasp.transform.parent = GameObject.Find("level_container").transform;
			wasp.transform.position += new Vector3(0, 0, -1);
			wasp.unfrost();
		}		
	}

	void removeIcecube(Spine.AnimationState state, int trackIndex, int loopCount){
		skeletonGraphics.state.Complete -= removeIcecube;
		Destroy(gameObject);
	}
}
