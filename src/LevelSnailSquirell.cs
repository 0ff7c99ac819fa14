/*
 * Adds two sounds to the base class's animation-event handling, after the base handler runs: snd1
 * plays Face_punch_01 and snd2 plays bob_inlove.
 */
using UnityEngine;
using Spine;

public class LevelSnailSquirell : LevelInteractiveAnimation
{
	public override void configurate()
	{
		base.configurate();
	}
	
	protected override void onAnimationEvent (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.onAnimationEvent (state, trackIndex, e);
		if(e.Data.name == "snd1"){
			SoundsManager.getI().callAction("Face_punch_01");
		}
		if(e.Data.name == "snd2"){
			SoundsManager.getI().callAction("bob_inlove");
		}
	}
}
