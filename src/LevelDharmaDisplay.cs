/*
 * Counts a display down from 108, one step every speedCounting seconds. At zero, or on a press of
 * the touch zone, it plays a number animation. showNumbers stops the countdown and blocks presses
 * while the animation runs. When it completes, the count climbs back to 108 every 0.03 s. repeat
 * then restores the static animation, restarts the countdown and listens for presses again.
 */
using UnityEngine;

public class LevelDharmaDisplay : LevelObject
{
	SkeletonAnimation graphix;
	tk2dUIItem touchZone;
	tk2dTextMesh counter;

	int		count = 108;
	public float	delayToReset = 1f, speedCounting=0.3f;

	bool showNumbers = false;

	public override void configurate ()
	{
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		counter = transform.FindChild("counter").GetComponent<tk2dTextMesh>();

		base.configurate();

		touchZone.gameObject.SetActive(true);
		touchZone.OnDown += onMouseDown;

		// Starts the countdown chain; each UpdateTimer schedules the next until showNumbers is
		// set.
		Invoke("UpdateTimer", speedCounting);
	}

	public void onMouseDown()
	{
		if (showNumbers)
			return;

		touchZone.OnDown -= onMouseDown;
		showNumbers = true;
		showDharmaNumbers();
	}

	void UpdateTimer()
	{
		// At zero the countdown starts the animation itself, just as a press would.
		if(count==0 && showNumbers==false)
		{
			showNumbers = true;
			showDharmaNumbers();
			return;
		}
		else if (showNumbers)
		{
			return;
		}

		count--;

		// Pads to three digits: 42 shows as 042, 7 as 007, and 100 to 108 unchanged.
		if (count < 100 && count > 9)
		{
			counter.text = "0" + count.ToString();
		}
		else if (count < 10)
		{
			counter.text = "00" + count.ToString();
		}
		else
		{
			counter.text = count.ToString();
		}

		Invoke("UpdateTimer", speedCounting);

	}

	//ANIMATION
	void showDharmaNumbers()
	{
		setState("counting_numbers", false);

		// resetToStandart removes itself on the first Complete, so it runs once per showing.
		graphix.state.Complete += resetToStandart;
	}

	void resetToStandart(Spine.AnimationState state, int trackIndex, int loopCount)
	{

		graphix.state.Complete -= resetToStandart;

		Invoke("RecountNumbers", 0.1f);
	}

	void RecountNumbers()
	{
		// Climbing stops at 108, the starting value, so each countdown begins from the same
		// number.
		if (count == 108)
		{
			Invoke("repeat", 0.5f);
			return;
		}

		count++;
		if (count < 100 && count > 9)
		{
			counter.text = "0" + count.ToString();
		}
		else if (count < 10)
		{
			counter.text = "00" + count.ToString();
		}
		else
		{
			counter.text = count.ToString();
		}

		Invoke("RecountNumbers", 0.03f);
	}

	void repeat()
	{
		setState("static_figures");

		showNumbers = false;
		// A new chain is needed because the previous one stopped once showNumbers was set.
		Invoke("UpdateTimer", speedCounting);

		touchZone.OnDown += onMouseDown;
	}

	void setState(string name_in, bool isLoop_in=true, bool isHard=false)
	{
		// Unless isHard is true, an animation already playing is not restarted. flipX is read
		// before Reset and written back after it, with the object toggled off and on around the
		// change.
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
