/*
 * A stone broken by one touch. The touch plays a sound and the "click_1" animation, removes the
 * touch zone, the rigidbody and the first collider. When the animation completes, it posts the
 * EVENT_IS_PRESSED notification if enabled and destroys the stone.
 */
using UnityEngine;

public class LevelBreakableStone : LevelObject {
	public override void configurate ()
	{
		base.configurate();
		skeletonGraphics = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		skeletonGraphics.AnimationName = "statics";
		skeletonGraphics.Reset();
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += breakStone;
	}
	public const int EVENT_IS_PRESSED = 0;
	#region FOR ME
	
	private tk2dUIItem touchZone;
	private SkeletonAnimation skeletonGraphics;
	
	private void breakStone() {
		PlaySound("Stone_Destroy");
		
		skeletonGraphics.loop = false;
		skeletonGraphics.AnimationName = "click_1";
		skeletonGraphics.Reset();
		
		// Destroying the touch zone right away makes a second press impossible while the break
		// animation plays.
		Destroy(transform.FindChild("touch_zone").gameObject);
		Destroy(rigidbody2D);
		touchZone.OnDown -= breakStone;
		
		skeletonGraphics.state.Complete += removeStone;
		// Makes the break play at normal speed whatever timeScale the skeleton had.
		skeletonGraphics.timeScale = 1.0f;
		transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);
	}
	
	private void removeStone(Spine.AnimationState state, int trackIndex, int loopCount) {
		if(levelItem.sendEventsEnable[EVENT_IS_PRESSED]) 
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
		}
		skeletonGraphics.state.Complete -= removeStone;
		
		Destroy(gameObject);
	}
	
	#endregion
}
