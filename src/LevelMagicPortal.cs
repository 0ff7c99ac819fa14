/*
 * Links two portals so that bob, or a fireball, entering one comes out of the other. The portal
 * named first connects both ways, to secondPortal if set or else a sibling named second. When
 * bob's sensor enters, he is blocked, made kinematic and pulled to the portal centre; completion
 * of his inMagicPortal animation hands him to the other portal's show, whose own animation
 * completion frees him. A fireball is moved straight to the other portal.
 */
using UnityEngine;
using System.Collections;

public class LevelMagicPortal : LevelObject
{
	protected ColliderExtension trigger;
	[HideInInspector]
	public LevelMagicPortal connectedPortal;
	protected BobController bob = null;
	protected bool bobIsHere = false;

	public GameObject secondPortal = null;

	public override void configurate ()
	{
		base.configurate ();
		
		trigger = transform.FindChild ("colliders").FindChild ("trigger").GetComponent<ColliderExtension> ();
		trigger.onColliderEnter_evnt += onColliderEnter;
		trigger.onColliderExit_evnt += onColliderExit;

		if (name == "first") {
			if (secondPortal != null) {
				connectedPortal = secondPortal.GetComponent<LevelMagicPortal>();
			} else {
				connectedPortal = transform.parent.FindChild ("second").GetComponent<LevelMagicPortal> ();
			}
			
			connectedPortal.connectedPortal = this;
		}

	}

	protected void onColliderEnter (Collider2D collider_in)
	{
		// bobIsHere is set on the exit portal by show and cleared when bob leaves, so arriving
		// there does not send him straight back.
		if (bobIsHere) {
			return;
		}
		
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			bob = collider_in.transform.parent.GetComponent<BobController> ();
			hide ();
		}
		
		if (collider_in.transform.parent.parent.GetComponent<LevelGunFireBall> () != null) {
			// Both triggers are turned off while the fireball is moved and turned back on by
			// available after 0.2 seconds, so its arrival does not send it back.
			trigger.gameObject.SetActive (false);
			connectedPortal.trigger.gameObject.SetActive (false);
			collider_in.transform.parent.parent.position = connectedPortal.transform.position;
			Invoke ("available", 0.2f);
		}
	}
	
	protected virtual void onColliderExit (Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			bobIsHere = false;
		}
	}

	void available ()
	{
		trigger.gameObject.SetActive (true);
		connectedPortal.trigger.gameObject.SetActive (true);
	}

	void hide ()
	{
		PlaySound ("Portal_Into");
		bob.changeIsBlocked (true);
		bob.rigidbody2D.isKinematic = true;
		StartCoroutine ("moveBobToPortal");
	}

	IEnumerator moveBobToPortal ()
	{
		// Keeps bob's own z so only his x and y move, at 2 units per second.
		Vector3 targetPoint = new Vector3 (transform.position.x, transform.position.y, bob.transform.position.z);

		while (true) {
			bob.transform.position = Vector3.MoveTowards (bob.transform.position, targetPoint, Time.deltaTime * 2f);
			if (bob.transform.position == targetPoint) {
				break;
			}
			yield return Time.deltaTime;
		}

		bob.inMagicPortal ();
		bob.bob.state.Complete += showBobInConnectedPortal;
	}

	void showBobInConnectedPortal (Spine.AnimationState state, int trackIndex, int loopCount) {
		PlaySound ("Portal_From");
		bob.bob.state.Complete -= showBobInConnectedPortal;
		StopCoroutine ("moveBobToPortal");
		connectedPortal.show (bob);
	}

	public virtual void show (BobController bob_in)
	{
		bob = bob_in;
		bobIsHere = true;
		bob.outMagicPortal ();
		bob.transform.position = new Vector3 (transform.position.x, transform.position.y, bob.transform.position.z);
		bob.bob.state.Complete += bobIsFree;
	}

	void bobIsFree (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		bob.bob.state.Complete -= bobIsFree;
		bob.changeIsBlocked (false);
		bob.rigidbody2D.isKinematic = false;
		bob.go ();
	}

}
