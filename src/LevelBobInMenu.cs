/*
 * Makes the menu Bob answer each press with a random click animation and a random voice line, then
 * return to looping "go". canChangeAnim ignores further presses until the animation's Complete
 * event fires.
 */
using UnityEngine;

public class LevelBobInMenu : MonoBehaviour {
	
	private SkeletonAnimation graphix;
	private tk2dUIItem touch;
	
	void Start () {
		graphix = transform.FindChild("bob").GetComponent<SkeletonAnimation>();
		touch = gameObject.GetComponent<tk2dUIItem>();
		touch.OnDown += pressOnBoB;
	}
	
	#region
	
	private int lastAnim;
	private int lastSound;
	private bool canChangeAnim = true;
	
	private void pressOnBoB() {
		if(!canChangeAnim) {
			return; 
		}
		
		// The integer Random.Range excludes its upper bound, so this picks 1–3 and the sound pick
		// is 1–4. The loop rejects a repeat of the last pick; lastAnim starts at 0, so the first
		// press never repeats.
		int rnd = Random.Range(1, 4);
		while (lastAnim == rnd) {
			rnd = Random.Range(1, 4);
		}
		lastAnim = rnd;
		setState("clik_randomly_" + rnd.ToString(), true);
		
		canChangeAnim = false;
		
		int soundRnd = Random.Range(1, 5);
		while (lastSound == soundRnd) {
			soundRnd = Random.Range(1, 5);
		}
		lastSound = soundRnd;
		
		SoundsManager.getI().callAction("Bob_Menu" + soundRnd.ToString());
		
		graphix.state.Complete += completeAnim;
	}
	
	/// <summary>
	/// Unsubscribes first, so only one completion re-enables presses.
	/// </summary>
	private void completeAnim(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= completeAnim;
		canChangeAnim = true;
		setState("go", true, false);
	}
	
	/// <summary>
	/// Skips a restart of the animation already playing unless isHard is set. The Reset between
	/// deactivating and reactivating loses the flip, so the flip is saved and restored around it.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		if(graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive(false);
		bool lastFlipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = lastFlipX;
		graphix.gameObject.SetActive(true);
	}
	#endregion
}
