/*
 * Keeps a direction arrow in step with the BobController on the object named bob. Start shows the
 * current facing. Each press that Bob is not blocked for plays a click transition, then settles on
 * the new static direction when that animation ends.
 */
using UnityEngine;

public class UI_LevelReverseButton : MonoBehaviour
{
	public SkeletonAnimation arrow;
	bool isFlipped;

	void Start()
	{
		if (GameObject.Find("bob") != null)
			isFlipped = GameObject.Find("bob").GetComponent<BobController>().isFlipped;

		arrow.AnimationName = isFlipped ? "right" : "left";
		arrow.Reset();

		GetComponent<BaseUIItem>().onPressed_evnt += onFlippedButtonClicked;
	}

	void onFlippedButtonClicked(BaseUIItem sender)
	{
		if (GameObject.Find("bob") == null || GameObject.Find("bob").GetComponent<BobController>().isBlocked)
			return;
		
		isFlipped = GameObject.Find("bob").GetComponent<BobController>().isFlipped;
		// Removing any pending handler first keeps a quick second press from stacking two
		// subscriptions.
		arrow.state.End -= onReverseAnimCompleted;
		
		isFlipped = !isFlipped;
		playAnim();
	}


	void playAnim()
	{
		arrow.AnimationName = isFlipped ? "click_left_to_right" : "click_right_to_left";
		arrow.Reset();

		arrow.state.End += onReverseAnimCompleted;
	}

	void onReverseAnimCompleted(Spine.AnimationState state, int trackIndex)
	{
		arrow.state.End -= onReverseAnimCompleted;
		
		arrow.AnimationName = isFlipped ? "right" : "left";
		arrow.Reset();
	}
}
