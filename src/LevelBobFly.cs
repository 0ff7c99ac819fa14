/*
 * Flies Bob toward a tapped point while magic fly mode is on. show() turns flight on and posts
 * "magicFlyAreaOn". Each "magicFlyClicked" notification then turns the mouse position into a world
 * point, places a flag prefab there and, if Bob faces away from it, starts a two-stage Spine turn.
 * It then runs moveToPoint, which removes the flag on arrival. Ground contact through the "sensor"
 * child, or hide(), stops the move early. A new tap always stops the running coroutine before it
 * overwrites targetPoint and the flag.
 */
using UnityEngine;
using System.Collections;

public class LevelBobFly : MonoBehaviour {
	
	void Start () {
		// Registered here and removed in OnDestroy; goToPoint ignores taps until show() sets
		// isInFly.
		NotificationCenter.getI.addCallback("magicFlyClicked", goToPoint);
		transform.FindChild("sensor").GetComponent<ColliderExtension>().onColliderStay_evnt += onColliderStay;
	}
	
	#region FOR ME
	
	private float speed = 3.0f;
	private bool isInFly = false;
	private Vector3 targetPoint = new Vector3();
	[HideInInspector] public bool isReversed = false;
	private GameObject flag;
	private Vector3 lastFlagPosition;
	
	/// <summary>
	/// Ground is recognised by the name of the collider's grandparent. On contact the flight stops
	/// and Bob steps 0.02 units on each axis away from the flag. For example, with the flag at x=5
	/// and Bob at x=4, Bob moves to x=3.98.
	/// </summary>
	private void onColliderStay(Collider2D collider_in) {
		if(isInFly) {
			if(collider_in.transform.parent.parent.name == "ground") {
				StopCoroutine("moveToPoint");
				removeFlag();
				if(lastFlagPosition.x > transform.position.x) {
					transform.position += new Vector3(-0.02f, 0.0f);
				} else {
					transform.position += new Vector3(0.02f, 0.0f);
				}
				if(lastFlagPosition.y > transform.position.y) {
					transform.position += new Vector3(0.0f, -0.02f);
				} else {
					transform.position += new Vector3(0.0f, 0.02f);
				}
			}
		}
	}
	
	public void show() {
		// Copies the controller's current flip, so the facing test in goToPoint starts from what
		// is on screen.
		isReversed = GetComponent<BobController>().isFlipped;
		isInFly = true;
		NotificationCenter.getI.postNotification("magicFlyAreaOn", this);
	}
	
	public void hide() {
		isInFly = false;
		NotificationCenter.getI.postNotification("magicFlyAreaOff", this);
		StopCoroutine("moveToPoint");
		removeFlag();
	}
	
	private void goToPoint(object sender_in) {
		if(!isInFly) {
			return;
		}
		if(GetComponent<BobController>().isEatedByBumblbee) {
			return;
		}
		Vector3 tapPoint = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition);
		
		// Stopping by name works only because the coroutine is also started by name.
		StopCoroutine("moveToPoint");
		// Keeps Bob's own z, so MoveTowards never changes depth and can reach exact equality with
		// the target.
		targetPoint = new Vector3(tapPoint.x, tapPoint.y, transform.position.z);
		addFlag(targetPoint);
		// The flag marks the tapped point, but Bob aims 0.2 units above it.
		targetPoint += new Vector3(0.0f, 0.2f, 0.0f);
		
		// An unreversed Bob faces right. With isReversed false and the target to the left, the
		// test is false == false, so he turns; with the target to the right he does not.
		if(isReversed == (transform.position.x < targetPoint.x)) {
			toReverse();
		}
		
		StartCoroutine("moveToPoint");
	}
	
	private IEnumerator moveToPoint() {
		while (true) {
			// Moves at 3 units per second. MoveTowards never overshoots, so the equality test does
			// end the loop.
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, speed * Time.deltaTime);
			if(transform.position == targetPoint) {
				break;
			}
			yield return Time.deltaTime;
		}
		removeFlag();
	}
	
	private void addFlag(Vector3 flagPosition_in) {
		// Saved before the old flag is removed, because onColliderStay uses it to pick the
		// step-back direction.
		lastFlagPosition = flagPosition_in;
		removeFlag();
		// The flag sits 0.1 units below the tap and 1 unit deeper than Bob on z.
		Vector3 flagPlacePosition = new Vector3(flagPosition_in.x, flagPosition_in.y - 0.1f, transform.position.z + 1.0f);
		GameObject flagPrefab = Resources.Load("prefabs/level/Bobofly Flag") as GameObject;
		flag = Instantiate(flagPrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		flag.transform.parent = GameObject.Find("level_container").transform;
		flag.transform.position = flagPlacePosition;
	}
	
	private void removeFlag() {
		if(flag != null) {
			Destroy(flag);
		}
	}
	
	
	
	
	/// <summary>
	/// Turns the flying Bob around.
	/// </summary>
	private void toReverse() {
		// The turn plays "turn_bobofly", then flips the skeleton and plays "rightabout_bobofly",
		// then loops "static_bobofly". Each handler unsubscribes itself, so each stage runs once
		// per turn.
		setState("turn_bobofly", false);
		GetComponent<BobController>().bob.state.Complete += reverseInIsCompleted;
	}
	
	private void reverseInIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount) {
		// isReversed changes only when the first stage ends, so a tap during the turn is tested
		// against the old facing.
		isReversed = !isReversed;
		GetComponent<BobController>().bob.skeleton.flipX = isReversed;
		GetComponent<BobController>().bob.state.Complete -= reverseInIsCompleted;
		setState("rightabout_bobofly", false);
		GetComponent<BobController>().bob.state.Complete += reverseOutIsCompleted;
	}
	
	private void reverseOutIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount) {
		GetComponent<BobController>().bob.state.Complete -= reverseOutIsCompleted;
		setState("static_bobofly", true);
	}
	
	
	
	private void setState(string animName, bool isLoop = false) {
		GetComponent<BobController>().changeState(animName, isLoop);
	}
	
	///KILLED RESOURCE EVENTS///
	private void OnDestroy() {
		NotificationCenter.getI.removeCallback("magicFlyClicked", goToPoint);
	}
	
	#endregion
}
