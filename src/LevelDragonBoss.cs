/*
 * Runs a three-phase dragon boss fight. Three zone triggers record where bob last entered.
 * Starting 3 s after configurate, the heads fire volleys of fireballs aimed at bob. After a set
 * number of volleys the mirror slides in and a repeating mirror volley begins. A shot from the
 * phase's own head while bob is in that head's zone goes to the mirror and ends the volley. When a
 * fireball hits the dragon, attacked plays a retreat and releases a wasp wave. Once the wave is
 * spent, numOfAttack advances and the cycle restarts. After the third hit, bob falls and
 * disappears before level_completed is posted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

public class LevelDragonBoss:LevelObject
{
	LevelTrigger	bobTriggerTop;
	LevelTrigger	bobTriggerMiddle;
	LevelTrigger	bobTriggerBottom;

	GameObject wawpsWave;
	GameObject			mirror;
	/// <summary>
	/// The current phase's mirror point, set in showMirror and used as the reference for hiding.
	/// </summary>
	GameObject			currentMirrorPoint;

	/// <summary>
	/// Phase 0 to 2, raised in nextAttack. It picks the volley count, the firing heads, the mirror
	/// point, the wasp wave and the broken skin.
	/// </summary>
	int numOfAttack=0;
	
	SkeletonAnimation	graphix;
	Object			fireballPrefab;

	public float		attackEveryHeadDelay=0.5f;
	public float		attackDelay=3f;
	public float		mirrorMovingSpeed=1f;
	public float		delayAfterMirrorShowed=1f;
	public float		attackDelayWhenMirror=1f;
	/// <summary>
	/// The working volley count, copied from the One, Two or Three field by phase at the start of
	/// each attackAllActions.
	/// </summary>
	[HideInInspector]
	public int			numOfAttacksBeforeMirror=2;
	public int			numOfAttacksBeforeMirrorOne=2;
	public int			numOfAttacksBeforeMirrorTwo=1;
	public int			numOfAttacksBeforeMirrorThree=3;

	public float		waspAttackDelay=1f;

	/// <summary>
	/// Indexed by numOfAttack: phase 0 uses the middle point, 1 the top and 2 the bottom.
	/// </summary>
	string[]			mirrorNames = new string[]{"Mirror Point Middle", "Mirror Point Top", "Mirror Point Bottom"};

	/// <summary>
	/// 0 aims every fireball at bob. 1, set by showMirror, turns on the mirror check in addFireball
	/// and the repeating mirror volley.
	/// </summary>
	int					currentAttackMode;
	Vector3				headsHelth = new Vector3(1,1,1);

	/// <summary>
	/// Zone bob entered last; it stays null until he enters one, so no shot can match a head before
	/// then.
	/// </summary>
	string currentBobPosition;

	/// <summary>
	/// Set when a shot is sent to the mirror. It ends the mirror volley loop and keeps
	/// attackAllActions from scheduling showMirror.
	/// </summary>
	bool toStopThisAttackCircle=false;

	public override void configurate()
	{
		base.configurate();

		graphix	= transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

		bobTriggerTop = GameObject.Find ("Dragon Trigger Top").GetComponent<LevelTrigger> ();
		bobTriggerMiddle = GameObject.Find ("Dragon Trigger Middle").GetComponent<LevelTrigger> ();
		bobTriggerBottom = GameObject.Find ("Dragon Trigger Bottom").GetComponent<LevelTrigger> ();

		bobTriggerTop.onBobEnter_evnt += onBobTriggerTopEnter;
		bobTriggerMiddle.onBobEnter_evnt += onBobTriggerMiddleEnter;
		bobTriggerBottom.onBobEnter_evnt += onBobTriggerBottomEnter;

		mirror = GameObject.Find ("mirror");
		mirror.SetActive (false);

		fireballPrefab = Resources.Load ("prefabs/level/unique_objects/Fireball");

		Invoke ("untargetFire", 3f);
	}

	void untargetFire()
	{
		attackAll();
	}

	void onBobTriggerTopEnter(Collider2D collider_in)
	{
		currentBobPosition = "top";
	}

	void onBobTriggerMiddleEnter(Collider2D collider_in)
	{
		currentBobPosition = "average";
	}

	void onBobTriggerBottomEnter(Collider2D collider_in)
	{
		currentBobPosition = "nether";
	}

	//logic
	void attackAll()
	{
		StartCoroutine ("attackAllActions");
	}



	IEnumerator attackAllActions()
	{
		switch(numOfAttack)
		{
		case 0:
			numOfAttacksBeforeMirror = numOfAttacksBeforeMirrorOne;
			break;
		case 1:
			numOfAttacksBeforeMirror = numOfAttacksBeforeMirrorTwo;
			break;
		case 2:
			numOfAttacksBeforeMirror = numOfAttacksBeforeMirrorThree;
			break;
		}

		// i is the head index 0 to 2; at 3 or more the branches below decide what follows the
		// volley. j counts finished volleys.
		int i = 0, j = 0;
		while(true)
		{
				if (i == 0)
				{
					// Top fires in phases 0 and 1, average only in 0, and nether in all three. A
					// skipped head still costs its attackEveryHeadDelay wait.
					if (numOfAttack <= 1)
						attack("top");
				}
				else if (i == 1)
				{
				if (numOfAttack == 0)
						attack("average");
				}
				else if (i == 2)
				{
					if (numOfAttack <= 2)
						attack("nether");
				}
			else if(currentAttackMode==1)
			{
				// The mirror volley repeats until toStopThisAttackCircle is set. The shared wait
				// below adds attackEveryHeadDelay back. With values 1 and 0.5, the pause is 0.5 +
				// 0.5 = 1 s.
				i=-1;
				yield return new WaitForSeconds(attackDelayWhenMirror-attackEveryHeadDelay);
				if(toStopThisAttackCircle)
				{
					break;
				}

			}
			else if(j<numOfAttacksBeforeMirror-1)
			{
				j++;
				i=-1;
				yield return new WaitForSeconds(attackDelay-attackEveryHeadDelay);
			}
			else
			{
				break;
			}


			yield return new WaitForSeconds(attackEveryHeadDelay);
			i++;
			
		}

		idle();
		// After normal volleys the mirror appears 3 s later. After a mirror shot, progress waits
		// for the fireball to reach the dragon.
		if (toStopThisAttackCircle==false)
		{
			Invoke("showMirror", 3f);
		}
	}

	void attack(string headName_in)
	{
		setState("attacks_"+headName_in, false);
		// idle restores the static loop when the head animation completes and removes itself.
		graphix.state.Complete += idle;
		PlaySound("Dragon_Fire");

		addFireball(headName_in); // ANDROID FIX
	}

	void addFireball(string headName_in)
	{
		GameObject obj = Instantiate(fireballPrefab, transform.FindChild("Fireball Generation Points").FindChild(headName_in).position, Quaternion.identity) as GameObject;
		obj.name = "Fireball";

		if(currentAttackMode==0)
		{
			// Aims at bob's position at launch; go sets the velocity only once.
			obj.GetComponent<LevelDragonsFireball>().go(GameObject.Find("bob").transform.position, false);
		}
		else
		{
			bool isBobInMirrorPart = false;
	
			Debug.Log(numOfAttack);
			Debug.Log(headName_in);
			Debug.Log(currentBobPosition);
			// Average in phase 0, top in 1 and nether in 2 can send their shot to the mirror, each
			// only while bob is in its zone.
			switch(headName_in)
			{
				case "top":

					if(numOfAttack==1)
					{
						if(currentBobPosition == headName_in)
						{
							isBobInMirrorPart = true;
						}
					}

				break;
				case "average":

				if(numOfAttack==0)
				{
					if(currentBobPosition == headName_in)
					{
						isBobInMirrorPart = true;
					}
				}

				break;
				case "nether":

				if(numOfAttack==2)
				{
					if(currentBobPosition == headName_in)
					{
						isBobInMirrorPart = true;
					}
				}
					
				break;
			}


			if (isBobInMirrorPart)
			{
				toStopThisAttackCircle = true;
				// isMain true makes the mirror send the fireball right at its speed.
				obj.GetComponent<LevelDragonsFireball> ().go (GameObject.Find (mirrorNames[numOfAttack]).transform.position, true);
			} 
			else
			{
				obj.GetComponent<LevelDragonsFireball>().go(GameObject.Find("bob").transform.position, false);
			}
		}
	}

	void showMirror()
	{
		mirror.SetActive (true);
		currentMirrorPoint = GameObject.Find (mirrorNames [numOfAttack]);
		currentAttackMode = 1;
		StartCoroutine ("mirrorMoveToShow");
	}

	IEnumerator mirrorMoveToShow()
	{
		// Starts 5 above its point, or 3 below in phase 2 (5 - 8), and slides in at
		// mirrorMovingSpeed units per second.
		mirror.transform.position = currentMirrorPoint.transform.position + new Vector3 (0, 5f);

		if (numOfAttack == 2)
		{
			mirror.transform.position += new Vector3 (0, -8);
		}

		while(true)
		{
			mirror.transform.position = Vector3.MoveTowards(mirror.transform.position, currentMirrorPoint.transform.position, Time.deltaTime*mirrorMovingSpeed);
			if (mirror.transform.position == currentMirrorPoint.transform.position)
				break;

			yield return Time.deltaTime;
		}

		// Arrival is tested before the yield, and the mirror volley starts delayAfterMirrorShowed
		// later with currentAttackMode already 1.
		Invoke("attackAll", delayAfterMirrorShowed);
	}

	void hideMirror()
	{
		StartCoroutine ("mirrorMoveToHide");
	}

	IEnumerator mirrorMoveToHide()
	{
		// Subtracting (0, -4) puts the target 4 above the mirror point; phase 2 adds 8 more,
		// giving 12 above.
		Vector3 targetPoint=currentMirrorPoint.transform.position - new Vector3 (0, -4); 

		//скрытие зеркала вверх
		if(numOfAttack==2)
			targetPoint += new Vector3 (0, 8);

		while (true)
		{
			mirror.transform.position = Vector3.MoveTowards(mirror.transform.position, targetPoint, Time.deltaTime*mirrorMovingSpeed);
			if (mirror.transform.position == targetPoint)
				break;
			
			yield return Time.deltaTime;
		}

		mirror.SetActive (false);
	}

	/// <summary>
	/// The defaults let it be called directly as well as serve as a Complete handler; either way it
	/// unsubscribes itself.
	/// </summary>
	void idle(Spine.AnimationState state=null, int trackIndex=0, int loopCount=0)
	{
		graphix.state.Complete -= idle;

		setState("static");
		graphix.state.Complete -= idle;
	}

	
	public void attacked()
	{
		NotificationCenter.getI.postNotification("dragon_attacked", this);
		// Stops the running volley so no more heads fire after the hit.
		StopCoroutine("attackAllActions");
		// Phases 0 and 1 retreat and send wasps, while the hit in phase 2 plays the death and
		// completes the level 4 s later.
		if (numOfAttack < 2)
		{
			setState("retreats", false);

			checkSkinAfterAttacked ();

			// waspsAttack hides the mirror and activates the wave after waspAttackDelay.
			graphix.state.Complete += waspsAttack;
		}
		else
		{
			checkSkinAfterAttacked ();

			PlaySound("Dragon_Death");
			setState("disappears_beaten", false);

			Invoke("completeLevel", 4f);
		}
	}

	void returnsAfterWasps()
	{
		Object.Destroy(wawpsWave);
		setState("returns_to_scene", false);
		graphix.state.Complete += nextAttack;
	}

	void nextAttack(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= nextAttack;
		// The phase advances only after the return animation. The mode and stop flag are reset so
		// the round opens with normal volleys.
		idle();

		numOfAttack++;
		currentAttackMode = 0;
		toStopThisAttackCircle = false;

		attackAll();
	}

	void waspsAttack(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		hideMirror ();
		Invoke ("delayedWaspAttack", this.waspAttackDelay);
		graphix.state.Complete -= waspsAttack;

	}

	void delayedWaspAttack()
	{
		PlaySound("Bee_FlyingOutFromHive");
		setState("bumblebee_flight", true);
		// Phase 0 uses Wasps Wave One, later phases Wave Two; each child is expected to hold a
		// bumblebee(Clone).
		wawpsWave = (numOfAttack==0) ? transform.parent.FindChild("Wasps Wave One").gameObject : transform.parent.FindChild("Wasps Wave Two").gameObject;
		wawpsWave.SetActive(true);
		for(int i=0; i<wawpsWave.transform.childCount; i++)
		{
			LevelBumblebee bumblebee = wawpsWave.transform.GetChild(i).FindChild("bumblebee(Clone)").GetComponent<LevelBumblebee>();
			bumblebee.onRemoveOnEndPath += onWaspWayCompleted;
		}
	}

	void onWaspWayCompleted(LevelBumblebee bumblebee_in)
	{
		// When a bumblebee ends its path, the wave's remaining children are counted; one left
		// brings the dragon back.
		if (bumblebee_in.transform.parent.parent.childCount == 1)
		{
			returnsAfterWasps();
		}
	}

	void completeLevel()
	{
		// Resets bob's facing and flight state and freezes his body before the transform sound and
		// the falls animation.
		GameObject.Find ("bob").GetComponent<BobController> ().isFlipped = false;
		GameObject.Find ("bob").GetComponent<BobController> ().bob.skeleton.flipX = false;
		GameObject.Find ("bob").GetComponent<BobController> ().bobFly.isReversed = false;
		GameObject.Find ("bob").GetComponent<BobController> ().bob.loop = false;
		GameObject.Find ("bob").GetComponent<BobController> ().stopBobofly ();
		GameObject.Find ("bob").GetComponent<BobController> ().fromBobofly ();
		GameObject.Find ("bob").GetComponent<BobController> ().rigidbody2D.isKinematic = true;
		PlaySound("Bob_TransformToSnail");

		Invoke ("bobFall", 0.5f);
	}

	void bobFall()
	{
		GameObject.Find ("bob").GetComponent<BobController> ().changeState("falls", false);
		GameObject.Find ("bob").GetComponent<BobController> ().bob.state.End += onBobFalled;
	}

	void onBobFalled(Spine.AnimationState state, int trackIndex)
	{
		GameObject.Find ("bob").transform.position+=new Vector3(3,0,0);
		GameObject.Find ("bob").GetComponent<BobController> ().bob.state.End -= onBobFalled;
		GameObject.Find ("bob").GetComponent<BobController> ().changeState("disappearance", false);
		// level_completed is posted only when disappearance ends; each handler unsubscribes itself
		// before the next step.
		GameObject.Find ("bob").GetComponent<BobController> ().bob.state.End += reallyCimpleteLevel;
	}

	void reallyCimpleteLevel(Spine.AnimationState state, int trackIndex)
	{
		GameObject.Find ("bob").GetComponent<BobController> ().bob.state.End -= reallyCimpleteLevel;
		NotificationCenter.getI.postNotification("level_completed", this); 
	}

	void checkSkinAfterAttacked()
	{
		// The skin reflects damage by phase: broken_average after the first hit, then top and
		// average, then all; Reset applies it.
		if (numOfAttack == 0)
		{
			graphix.initialSkinName = "broken_average";
		}

		if (numOfAttack == 1)
		{
			graphix.initialSkinName = "broken_top_&_average";
		}

		if (numOfAttack == 2)
		{
			graphix.initialSkinName = "broken_all";
		}

		graphix.Reset ();
	}

	/************************************************************************/
	/* Функции анимации                                                     */
	/************************************************************************/
	public void setState(string name_in, bool isLoop_in=true, bool isHard=false)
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
