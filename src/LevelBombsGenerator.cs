/*
 * Drops a bomb when the lever is pulled and returns it after it reaches the trigger. configurate
 * wires the lever and trigger events and stores the bomb's start point. A lever switch plays the
 * door animation and makes the bomb non-kinematic so physics drops it. A trigger hit freezes the
 * bomb and slides it back. isReady blocks a second drop until the return finishes.
 */
using UnityEngine;
using System.Collections;

public class LevelBombsGenerator:LevelObject
{
	LevelTrigger	trigger;
	LevelLever		lever;
	GameObject		bomb;

	SkeletonAnimation graphix;

	/// <summary>
	/// The bomb's start position, taken in configurate; the return target.
	/// </summary>
	Vector3			returnPoint;

	/// <summary>
	/// Cleared when a drop starts and set again only when returnBomb reaches returnPoint, so pulls
	/// during a drop or return drop nothing.
	/// </summary>
	bool			isReady = true;

	public override void configurate()
	{
		base.configurate();

		trigger = transform.FindChild("trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTriggerEnter;

		lever = transform.FindChild("lever").GetComponent<LevelLever>();

		bomb = transform.FindChild("bomb").gameObject;
		returnPoint = bomb.transform.position;

		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		// The animation stays frozen until the first drop sets timeScale to 1.
		graphix.timeScale = 0; 

		lever.onSwitched_evnt += leverSwitched;
	}

	void leverSwitched(LevelLever lever_in)
	{
		//ANDROID FIX
		lever.onSwitched_evnt -= leverSwitched;
		lever.switchActive(this);
		// The handler stays unsubscribed until returnLever re-adds it 0.3 s later, so switches in
		// that window are ignored.
		Invoke("returnLever", 0.3f);
		if (isReady)
		{
			isReady = !isReady;
			bombFall();
		}
	}

	void returnLever()
	{
		lever.switchActive(this);
		lever.switchLever();
		lever.onSwitched_evnt += leverSwitched;
	}

	//анимация
	void bombFall()
	{	
		graphix.timeScale = 1; 
		setState("open", false);

		Invoke("closeDoor",1);

		bomb.rigidbody2D.isKinematic = false;
	}

	void closeDoor()
	{
		setState("close", false);
	}

	void onTriggerEnter(Collider2D collider_in)
	{
		// Only a collider whose grandparent is named bomb starts the return.
		if (collider_in.transform.parent.parent.name != "bomb")
			return;

		bomb.transform.position = returnPoint+ new Vector3(0,0.3f);
		bomb.rigidbody2D.isKinematic = true;
		StartCoroutine("returnBomb");
	}

	IEnumerator returnBomb()
	{
		while(true)
		{
			// Moves one unit per second; the loop ends when MoveTowards lands exactly on
			// returnPoint.
			bomb.transform.position = Vector3.MoveTowards(bomb.transform.position, returnPoint, Time.deltaTime);

			yield return Time.deltaTime;

			if (bomb.transform.position == returnPoint)
				break;
		}

		isReady = true;
	}

	/************************************************************************/
	/* Функции анимации                                                     */
	/************************************************************************/
	//анимации
	void setState(string name_in, bool isLoop_in=true, bool isHard=false)
	{
		if (graphix.AnimationName == name_in && isHard==false)
			return;

		graphix.gameObject.SetActive(false);
		bool flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}
}
