/*
 * Scripts the first tutorial level. Start sets Bob's pajamas skin and sink pose, hides the bird
 * and queues the TV's switch to its looping "working" animation. When the first collider enters
 * the bird trigger and it belongs to "plate", the bird flies in, plays its sound and then sits in
 * a loop. The "Open_Screen_Door" notification restores the default skin and sets Bob walking.
 */
using UnityEngine;

public class LevelTutorialOne : MonoBehaviour {
    SkeletonAnimation tv;
    SkeletonAnimation fly_bird2;
    LevelTrigger trigger_bird;
    

	// Use this for initialization
	void Start () {
       

        tv = GameObject.Find("tv_anim").transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        // Fires once the TV's current animation finishes. completeTvOn removes it again.
        tv.state.Complete += completeTvOn;  

        fly_bird2 = GameObject.Find("fly_bird2").transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        // The bird's parent object is hidden until the plate reaches its trigger.
        fly_bird2.transform.parent.gameObject.SetActive(false);

		GameObject.Find("bob").GetComponent<BobController>().specialSkin = "pajamas";
		Debug.Log (GameObject.Find("bob").GetComponent<BobController>());
        GameObject.Find("bob").GetComponent<BobController>().changeState("in_sink_statics", true);

        trigger_bird = GameObject.Find("bird_trigger").GetComponent<LevelTrigger>();
        trigger_bird.onColliderEnter_evnt += forbirdtrigger;

        NotificationCenter.getI.addCallback("Open_Screen_Door", onScreenOpened);

    }

    void onScreenOpened(object sender) {
        // Saves "default" as the skin and clears specialSkin, so the pajamas do not carry over.
        SavesManager.getI.setCurrentSkin("default");
        GameObject.Find("bob").GetComponent<BobController>().specialSkin = string.Empty;
        GameObject.Find("bob").GetComponent<BobController>().changeState("go", true);
        NotificationCenter.getI.removeCallback("Open_Screen_Door", onScreenOpened);
    }

    void completeTvOn(Spine.AnimationState state, int trackIndex, int loopCoun) {
        tv.state.Complete -= completeTvOn;
        tv.AnimationName = "working";
        tv.loop = true;
        tv.Reset();
    }

    void forbirdtrigger(Collider2D collider_in)
    {
        // Unsubscribes before the name check, so only the first collider to enter the trigger is
        // tested.
        trigger_bird.onColliderEnter_evnt -= forbirdtrigger;
        Debug.Log(collider_in.transform.parent.parent.name);
        // The grandparent name identifies the object that owns the colliders node.
        if (collider_in.transform.parent.parent.name == "plate")
        {
            fly_bird2.transform.parent.gameObject.SetActive(true);
            fly_bird2.AnimationName = "flying";
            fly_bird2.Reset();
            SoundsManager.getI().callAction("bird");

            // The bird switches to its looping "sits" pose when the "flying" clip completes.
            fly_bird2.state.Complete += birdeating;
        }
    }

    void birdeating(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        fly_bird2.state.Complete -= birdeating;
        fly_bird2.AnimationName = "sits";
        fly_bird2.loop = true;
        fly_bird2.Reset();
    }

    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("Open_Screen_Door", onScreenOpened);
        fly_bird2 = null;
    }
}
