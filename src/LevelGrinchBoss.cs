/*
 * Runs the three-wave Grinch boss fight. Each wave opens with a greeting clip. When it completes,
 * a looping sit starts, bob is freed, that wave's container is shown, and two seconds later the
 * door opens and the wave's bumblebee appears. Bob's sensor reaching a wave-end trigger clears the
 * wave, rewires portals after wave two, advances currentWave, freezes bob and restarts the
 * greeting. Each Grinch button fires once; a press in wave three plays the final beat, shatters
 * the remaining ice and ends in a looping cry.
 */
using UnityEngine;
using Spine;

public class LevelGrinchBoss : LevelObject
{
	private SkeletonAnimation graphix;
	private LevelPhysicsButton buttonOne;
	private LevelPhysicsButton buttonTwo;
	private LevelPhysicsButton buttonThree;

	private LevelTiledDoorSwitch door;

	private GameObject waveOne;
	private GameObject waveTwo;
	private GameObject waveThree;

	/// <summary>
	/// Wave counter starting at 1.
	/// </summary>
	private int currentWave = 1;

	private GameObject bumblebeeOne;
	private GameObject bumblebeeTwo;

	private LevelTrigger waveEndedTriggerOne;
	private LevelTrigger waveEndedTriggerTwo;

	public override void configurate()
	{
		base.configurate();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

		buttonOne = GameObject.Find("Grinch Button 1").GetComponent<LevelPhysicsButton>();
		buttonTwo = GameObject.Find("Grinch Button 2").GetComponent<LevelPhysicsButton>();
		buttonThree = GameObject.Find("Grinch Button 3").GetComponent<LevelPhysicsButton>();
		buttonOne.onPressed_evnt += onButtonPressed;
		buttonTwo.onPressed_evnt += onButtonPressed;
		buttonThree.onPressed_evnt += onButtonPressed;

		door = transform.parent.FindChild("door").GetComponent<LevelTiledDoorSwitch>();

		waveOne = GameObject.Find("wave_1");
		waveOne.SetActive(false);
		waveTwo = GameObject.Find("wave_2");
		waveTwo.SetActive(false);
		waveThree = GameObject.Find("wave_3");
		waveThree.SetActive(false);

		bumblebeeOne = GameObject.Find("Bumblebee One");
		bumblebeeOne.SetActive(false);
		bumblebeeTwo = GameObject.Find("Bumblebee Two");
		bumblebeeTwo.SetActive(false);

		waveEndedTriggerOne = GameObject.Find("First Wave Ended Trigger").GetComponent<LevelTrigger>();
		waveEndedTriggerTwo = GameObject.Find("Second Wave Ended Trigger").GetComponent<LevelTrigger>();

		waveEndedTriggerOne.onColliderEnter_evnt += onTriggerEnter;
		waveEndedTriggerTwo.onColliderEnter_evnt += onTriggerEnter;

		greeting();
	}

	private void greeting()
	{
		setState("Grinch_greeting", false);
		graphix.state.Complete += sitting;
	}

	private void sitting(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= sitting;
		setState("Grinch_sitting", true);
		// showWave runs only from here, so each wave appears after its greeting clip completes.
		showWave();
	}

	private void openDoor()
	{
		// Switched only while closed, so a door already open from an earlier wave is left as it
		// is.
		if(door.isOpened == false)
			door.switchDoor(this);

		if (currentWave == 2)
			bumblebeeOne.SetActive(true);
		if (currentWave == 3)
			bumblebeeTwo.SetActive(true);
	}

	private void showWave()
	{		
		// Undoes the freeze that nextWave applies before each new greeting.
		GameObject.Find("bob").rigidbody2D.isKinematic = false;
		GameObject.Find("bob").GetComponent<BobController>().isBlocked = false;

		if (currentWave == 1)
			waveOne.SetActive(true);
		if (currentWave == 2)
			waveTwo.SetActive(true);
		if (currentWave == 3)
			waveThree.SetActive(true);

		Invoke("openDoor", 2f);
	}

	private void onButtonPressed(LevelPhysicsButton button)
	{
		// Each button detaches itself, so three presses in all reach attackGrinch; the animation
		// that plays depends on the wave current at that moment.
		button.onPressed_evnt -= onButtonPressed;
		attackGrinch();
	}

	private void attackGrinch()
	{
		if(currentWave == 3)
		{
			setState("Grinch_beatfinal", false);
			graphix.state.Complete += finalAnimation;

			// The 1.45-second delay lines the shattering up with the final beat, while
			// finalAnimation chains the crying clip into its looping hold.
			Invoke("crashFinalIceblocks", 1.45f);
		}
		else
		{
			setState("Grinch_beat", false);
		}
	}

	private void crashFinalIceblocks()
	{
		// Each cube is null-checked, so a missing one is skipped. For the two wasp cubes, the wasp
		// clone is destroyed and isWithWasp cleared before breakIcecube.
		if(waveThree.transform.FindChild("pack_1").FindChild("icecube_crash_on_final") != null)
		{
			Destroy(waveThree.transform.FindChild("pack_1").FindChild("icecube_crash_on_final").FindChild("wasp(Clone)").gameObject);
			waveThree.transform.FindChild("pack_1").FindChild("icecube_crash_on_final").GetComponent<LevelIcecube>().isWithWasp = false;
			waveThree.transform.FindChild("pack_1").FindChild("icecube_crash_on_final").GetComponent<LevelIcecube>().breakIcecube();
		}
		if(waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_1") != null)
			waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_1").GetComponent<LevelIcecube>().breakIcecube();
		if(waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_2") != null)
			waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_2").GetComponent<LevelIcecube>().breakIcecube();
		if(waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_3") != null)
		{
			waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_3").GetComponent<LevelIcecube>().isWithWasp = false;
			Destroy(waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_3").FindChild("wasp(Clone)").gameObject);
			waveThree.transform.FindChild("pack_2").FindChild("icecube_crash_3").GetComponent<LevelIcecube>().breakIcecube();
		}
	}

	private void finalAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= finalAnimation;
		setState("Grinch_crying", false);
		graphix.state.Complete += finalLoopedAnimation;
	}

	private void finalLoopedAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= finalLoopedAnimation;
		setState("Grinch_crying_fixated", true);
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") 
		{
			// Detaches the trigger that matches the wave being ended: trigger one while
			// currentWave is 1, trigger two otherwise.
			if(currentWave == 1)
				waveEndedTriggerOne.onColliderEnter_evnt -= onTriggerEnter;
			else
				waveEndedTriggerTwo.onColliderEnter_evnt -= onTriggerEnter;
			nextWave();
		}
	}

	private void nextWave()
	{
		// Clearing and portal rewiring run before the increment, so they act on the wave just
		// finished. For example, leaving wave 2 kills waveTwo, hides bumblebeeOne, links the first
		// and third portals, and then sets currentWave to 3.
		killCurrentWave();
		correctPortals();

		currentWave++;
		// Bob stays frozen and blocked through the next greeting until showWave releases him.
		GameObject.Find("bob").rigidbody2D.isKinematic = true;
		GameObject.Find("bob").GetComponent<BobController>().isBlocked = true;
		greeting();
	}

	private void correctPortals()
	{
		if(currentWave == 2)
		{
			GameObject.Find("portal_container").transform.FindChild("second").gameObject.SetActive(false);
			LevelPortal first = GameObject.Find("portal_container").transform.FindChild("first").GetComponent<LevelPortal>();
			LevelPortal third = GameObject.Find("portal_container").transform.FindChild("third").GetComponent<LevelPortal>();
			first.connectedPortal = third;
			third.connectedPortal = first;
		}
	}

	private void killCurrentWave()
	{
		// Any wave other than 1 clears waveTwo.
		GameObject currentWaveContainer = currentWave == 1 ? waveOne : waveTwo;

		// Containers hold packs and packs hold enemies, so the two loops reach every enemy. Unity
		// defers Destroy to the end of the frame, so childCount does not shrink while the loops
		// run.
		for(int i = 0; i < currentWaveContainer.transform.childCount; i++)
		{
			Transform container = currentWaveContainer.transform.GetChild(i);
			for(int j = 0; j < container.childCount; j++)
			{
				Transform currentBeast = container.GetChild(j);
				// Ice cubes are broken rather than destroyed: any wasp clone is removed and
				// isWithWasp cleared first.
				if(currentBeast.name.Contains("icecube"))
				{
					if(currentBeast.FindChild("wasp(Clone)") != null)
						Destroy(currentBeast.FindChild("wasp(Clone)").gameObject);
					currentBeast.GetComponent<LevelIcecube>().isWithWasp = false;
					currentBeast.GetComponent<LevelIcecube>().breakIcecube();
				}
				else
					Destroy(currentBeast.gameObject);
			}
		}

		if(currentWave == 2)
			bumblebeeOne.SetActive(false);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// A request for the current animation is ignored unless isHard; flipX is saved before
		// Reset and restored after it.
		if (graphix.AnimationName == name_in && !isHard)
			return;
		graphix.gameObject.SetActive(false);
		bool xFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = xFlip;
		graphix.gameObject.SetActive(true);
	}
}
