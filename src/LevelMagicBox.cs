/*
 * Runs a magic box that turns its shown creature through a fixed chain, frog to skeleton to
 * bumblebee to key, one step per action notification. Each accepted action plays a drop then rise
 * animation, with isConverting set until the rise completes so repeated actions are ignored, and
 * swaps the creature object 0.6 seconds later through Invoke. Reaching the key posts
 * disable_button and closes the button doors. Bob's sensor entering the KeyTrigger while the key
 * is shown plays the key's open, then rises_key with the door's rises_door, and finally destroys
 * the key and the door object.
 */
using UnityEngine;

public class LevelMagicBox : LevelObject
{

	public const int EVENT_ACTION = 0;
	public const int EVENT_ACTION_IS_COMPLETE = 0;

	private enum TypeThings {frog, skeleton, bumblebee, key}

	private SkeletonAnimation graphix = null;
	
	/// <summary>
	/// Advanced by switchObjects as soon as an action is accepted, before the delayed swap runs, so
	/// it names the creature that is coming.
	/// </summary>
	private TypeThings typeThing = TypeThings.frog;
	private bool isConverting = false;

	public GameObject Frog;
	public GameObject bumblebee;
	public GameObject skeleton;

	public GameObject key;
	private GameObject magicObject;
	private LevelTrigger stoneTrigger;
	private SkeletonAnimation doorAnimation;

	
	public override void configurate ()
	{
		base.configurate ();
		
		graphix = transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
		idle ();

		stoneTrigger = GameObject.Find ("KeyTrigger").GetComponent<LevelTrigger> ();
		stoneTrigger.onColliderEnter_evnt += onTriggerEnter;

		doorAnimation = GameObject.Find ("DoorForGoldenKey").transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();



		// All four creatures start hidden and createNewObject shows the current one; the
		// skeleton's graphics child is switched on here so it is visible once its parent is
		// activated.
		Frog.SetActive (false);
		skeleton.SetActive (false);
		skeleton.transform.FindChild ("graphics").gameObject.SetActive (true);
		bumblebee.SetActive (false);
		key.SetActive (false);


		typeThing = TypeThings.frog;
		createNewObject (typeThing);
	}
	
	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();
		
		if (levelItem.ownEventsEnable [EVENT_ACTION]) {
			NotificationCenter.getI.addCallback (levelItem.ownEvents [EVENT_ACTION], action);
		}
	}

	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter ();
		
		if (levelItem.ownEventsEnable [EVENT_ACTION]) {
			NotificationCenter.getI.removeCallback (levelItem.ownEvents [EVENT_ACTION], action);
		}
	}
	
	void action (Object sender_in)
	{
		if (isConverting) {
			return;
		}
		// The key ends the chain, so further actions do nothing.
		if (typeThing == TypeThings.key) {
			return;
		}



		drops ();
		switchObjects ();
	}

	void idle ()
	{
		setState ("up");
		isConverting = false;
	}

	void drops ()
	{
		isConverting = true;

		PlaySound ("MagicBox_Down");

		setState ("drops", false);
		// Chained Complete handlers: CompleteDrops swaps to rises and CompleteRises calls idle;
		// each removes itself first so it runs once.
		graphix.state.Complete += CompleteDrops;
	}
	
	void CompleteDrops (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= CompleteDrops;
		setState ("rises", false);
		graphix.state.Complete += CompleteRises;
	}
	
	void CompleteRises (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= CompleteRises;
		idle ();
	}

	void createNewObject (TypeThings type)
	{
		switch (type) {
		case TypeThings.frog:
			Frog.SetActive(true);
			// Each creature is placed at a fixed world position; the bumblebee and key sit
			// slightly lower than the frog and skeleton.
			Frog.transform.position = new Vector3(4.8f, 3.8f, -4);
			magicObject = Frog;
			break;
			
		case TypeThings.skeleton:
			skeleton.SetActive(true);
			skeleton.transform.position = new Vector3(4.8f, 3.8f, -4);
			magicObject = skeleton;
			break;
			
		case TypeThings.bumblebee:
			bumblebee.SetActive(true);
			bumblebee.transform.position = new Vector3(4.8f, 3.36f, -4);
			magicObject = bumblebee;
			break;
		case TypeThings.key:
			key.SetActive (true);
			key.transform.position = new Vector3 (4.8f, 3.7f, -4);
			magicObject = key;

			NotificationCenter.getI.postNotification("disable_button", this);
			GameObject.Find("doors_for_button").GetComponent<LevelInteractiveAnimation>().PlayAnimForName("close");
			break;
		}

		
		
	}

	void switchObjects ()
	{
		if (typeThing == TypeThings.frog) {
			typeThing = TypeThings.skeleton;
			Invoke ("FrogToSkeleton", 0.6f);
		} else if (typeThing == TypeThings.skeleton) {
			typeThing = TypeThings.bumblebee;
			Invoke ("SkeletonToBumblebee", 0.6f);
		} else if (typeThing == TypeThings.bumblebee) {
			typeThing = TypeThings.key;
			Invoke ("BumblebeeToKey", 0.6f);
		}
	}

	void FrogToSkeleton ()
	{
		// Removes the previous creature object before showing the next; magicObject then points at
		// the new one.
		Destroy (magicObject);
		createNewObject (TypeThings.skeleton);
	}

	void SkeletonToBumblebee ()
	{
		Destroy (magicObject);
		createNewObject (TypeThings.bumblebee);
	}

	void BumblebeeToKey ()
	{
		Destroy (magicObject);
		createNewObject (TypeThings.key);
	}

	protected void onLevelEnded (System.Object sender_in)
	{
		// Destroys only this component, not its game object.
		Destroy (this);
		
	}

	private void onTriggerEnter (Collider2D collider_in)
	{
		// Only bob's sensor collider opens the door, once the key is out; the handler unsubscribes
		// so the sequence runs once.
		if (key.activeSelf && collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			stoneTrigger.onColliderEnter_evnt -= onTriggerEnter;
			SkeletonAnimation graph = key.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
			graph.AnimationName = "open";
			graph.loop = false;
			graph.Reset();

			PlaySound("Key_Turning");
			// анимация
			key.transform.FindChild("graphics").GetComponent<SkeletonAnimation>().state.Complete += MoveUpKeyAndDoor;
		}
	}

	/// <summary>
	/// Runs when the key's open animation completes; starts rises_key on the key and rises_door on
	/// the door together, then waits for the key's animation to finish.
	/// </summary>
	private void MoveUpKeyAndDoor (Spine.AnimationState state, int trackIndex, int loopCount) {
		// анимация убрать ключ и дверь
		key.transform.FindChild("graphics").GetComponent<SkeletonAnimation>().state.Complete -= MoveUpKeyAndDoor;

		PlaySound("Door_OpenByKey");
		
		SkeletonAnimation graph = key.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		graph.AnimationName = "rises_key";
		graph.loop = false;
		graph.Reset();

		key.transform.FindChild("graphics").GetComponent<SkeletonAnimation>().state.Complete += OpenDoors;
		doorAnimation.AnimationName = "rises_door";
		doorAnimation.loop = false;
		doorAnimation.Reset();
	}

	/// <summary>
	/// DestroyImmediate removes the key and the door's parent object at once, after the key
	/// finishes rising.
	/// </summary>
	private void OpenDoors (Spine.AnimationState state, int trackIndex, int loopCount) {
		key.transform.FindChild("graphics").GetComponent<SkeletonAnimation>().state.Complete -= OpenDoors;

		DestroyImmediate(key);
		DestroyImmediate(doorAnimation.transform.parent.gameObject);

	}
	
	/// <summary>
	/// Restarts the box animation with the given loop setting; a call with the current animation
	/// name is ignored unless isHard is true. The object is deactivated around Reset, and flipX is
	/// read before Reset and written back after, so the facing survives the restart.
	/// </summary>
	public void setState (string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		
		graphix.gameObject.SetActive (false);
		
		var flipX = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		
		graphix.AnimationName = name_in;
		graphix.Reset ();
		
		graphix.skeleton.flipX = flipX;
		
		graphix.gameObject.SetActive (true);
	}
}
