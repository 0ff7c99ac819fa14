/*
 * Opens the gear door in a tutorial level once the stars named "Star2" and "Star3" have both been
 * collected, in either order. It reacts to the "star_collected" notification. "Star1" is ignored.
 */
using UnityEngine;
using System;



public class LevelTutorialFour : MonoBehaviour {
	private bool starTwoIsCollected = false;
	private bool starThreeIsCollected = false;

	// Use this for initialization
	void Start () {
		NotificationCenter.getI.addCallback("star_collected", onStarCollected);
	}
	
	private void onStarCollected (UnityEngine.Object sender_in) {
		if ((sender_in as LevelCollectableStar).name == "Star1")
			return;
		if ((sender_in as LevelCollectableStar).name == "Star2")		
			this.starTwoIsCollected = true;
		if ((sender_in as LevelCollectableStar).name == "Star3")	
			this.starThreeIsCollected = true;
		if (this.starTwoIsCollected && this.starThreeIsCollected) {
			// Both flags stay true, so every later non-Star1 star notification posts this again.
			NotificationCenter.getI.postNotification("Activate_Gear_Door2", this);
		}
	
	}
	private void OnDestroy() {
		NotificationCenter.getI.removeCallback("star_collected", onStarCollected);
	}
}
