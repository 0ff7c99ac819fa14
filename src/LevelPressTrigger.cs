/*
 * Reacts to what enters a press trigger on a movable platform. Bob's sensor flattens him, freezes
 * his body and fails the level after one second. Ground contact posts the platform's first own
 * event one second later.
 */
using UnityEngine;

public class LevelPressTrigger : LevelTrigger
{
	private BobController bob;
	private bool isFail = false;
	
	protected override void onColliderEnter (Collider2D collider_in)
	{
		Debug.Log(collider_in.name);
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			bob = collider_in.transform.parent.GetComponent<BobController>();
			bob.changeState("flattened", false);
			bob.rigidbody2D.isKinematic = true;
			PlaySound("Bob_Flatten2");
			isFail = true;
			Invoke("fail", 1f);
		} else if (collider_in.transform.parent.parent.name == "ground") {
			
			// Cancelling first restarts the one-second countdown on every ground hit.
			CancelInvoke("callToReturn");
			
			Invoke("callToReturn", 1f);
		}
	}
	
	private void fail ()
	{
		bob.levelFailed(3f);
	}
	
	private void callToReturn ()
	{
		// Once bob is flattened, the return event is never posted.
		if (isFail) {
			return;
		}
		NotificationCenter.getI.postNotification(this.transform.parent.GetComponent<LevelMovablePlatform>().levelItem.ownEvents[0], this);
	}
}
