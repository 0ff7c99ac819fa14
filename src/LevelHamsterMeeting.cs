/*
 * Runs the hamster meeting. A holding animation plays with sound events. A money speech bubble
 * appears when bob's sensor enters one trigger and goes away when it enters a second. The
 * Open_Door_Robin notification starts the exit. The isShowMoney flag keeps show and hide
 * alternating. The exit plays a squat clip, destroys both triggers so the bubble stops toggling,
 * and turns off the hamster's colliders 6.8 seconds later.
 */
using UnityEngine;
using Spine;

public class LevelHamsterMeeting : LevelObject {
	private SkeletonAnimation graphix;

	/// <summary>
	/// Set when the appear clip starts and cleared when the hide trigger starts the disappear clip,
	/// so repeated entries restart neither.
	/// </summary>
	bool isShowMoney;
	LevelTrigger showTrigger;
	LevelTrigger hideTrigger;
	SkeletonAnimation babl_graphics;

	public override void configurate()
	{
		base.configurate();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		changeState("RobinHood2_holds", true);
		graphix.state.Event += graphicsEvent;
		showTrigger = GameObject.Find ("hamster_trigger").GetComponent<LevelTrigger>();
		hideTrigger = GameObject.Find ("hamster2_trigger").GetComponent<LevelTrigger>();
		babl_graphics = GameObject.Find ("babl_money").GetComponent<SkeletonAnimation>();
		// The bubble's animation component starts disabled and is enabled only when the bubble is
		// shown.
		babl_graphics.enabled = false;
		showTrigger.onColliderEnter_evnt += bobTouchCollider;
		hideTrigger.onColliderEnter_evnt += bobUnTouchCollider;
		NotificationCenter.getI.addCallback("Open_Door_Robin", sheriffGoOut);
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback("Open_Door_Robin", sheriffGoOut);
		graphix.state.Event -= graphicsEvent;
	}

	void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		Debug.Log(e.Data.Name);
		if (e.Data.Name == "snd_1") 
		{
			PlaySound ("hamster_laughs");
		}
		if (e.Data.Name == "snd_2") 
		{
			PlaySound ("hamster_scared");
		}
	}

	void bobTouchCollider(Collider2D collider_in)
	{
		if (collider_in.transform.parent.name == "bob" && collider_in.name == "sensor") 
		{
			if (isShowMoney)
				return;
			isShowMoney = true;
			PlaySound ("hamster_hello");
			babl_graphics.enabled = true;
			babl_graphics.gameObject.SetActive(this);
			babl_graphics.AnimationName = "RobinHood2_babl_appears";
			babl_graphics.Reset();
			// Appear plays once, and its Complete swaps in the looping statics clip.
			babl_graphics.state.Complete += appearsComplete;
		}
	}

	void appearsComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		babl_graphics.state.Complete -= appearsComplete;
		babl_graphics.loop = true;
		babl_graphics.AnimationName = "RobinHood2_babl_statics";
		babl_graphics.Reset();

	}

	void bobUnTouchCollider(Collider2D collider_in)
	{
		if (collider_in.transform.parent.name == "bob" && collider_in.name == "sensor") 
		{
			if (!isShowMoney)
				return;
			isShowMoney = false;
			babl_graphics.AnimationName = "RobinHood2_babl_disappear";
			babl_graphics.Reset();
			// When the disappear clip completes, disappearsEnd disables the component and hides
			// its object until the next show.
			babl_graphics.state.Complete += disappearsEnd;
		}
	}

	void disappearsEnd(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		babl_graphics.state.Complete -= disappearsEnd;
		babl_graphics.enabled = false;
		babl_graphics.gameObject.SetActive(false);
	}

	void sheriffGoOut(Object arg)
	{
		changeState("RobinHood2_shot_squats", false);
		graphix.state.Event += graphicsEvent;
		Destroy (showTrigger.gameObject);
		Destroy (hideTrigger.gameObject);
		// Invoke goes by method name; the colliders child is turned off 6.8 seconds into the exit.
		Invoke ("offcollider", 6.8f);
		graphix.state.Complete += onAnimationEnd;
	}

	void offcollider()
	{
		Debug.Log ("23433434");
		transform.FindChild ("colliders").gameObject.SetActive (false);
	}

	void onAnimationEnd(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= onAnimationEnd;
	}

	void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// A repeat request is ignored unless isHard, and flipX is carried across Reset so the
		// facing survives.
		if (graphix.AnimationName == name_in && !isHard)
			return;
		graphix.gameObject.SetActive (false);
		bool xFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset ();
		graphix.skeleton.flipX = xFlip;
		graphix.gameObject.SetActive (true);
	}
}
