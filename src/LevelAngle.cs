/*
 * Turns an object about Z in 90-degree steps each time its configured own event is posted.
 * num_turn indexes the target angle in rotateVector; it starts at 1 (90 degrees), or 3 (270
 * degrees) for left rotation, and steps around the four angles after each turn. action starts the
 * Rotate coroutine, and isRotating blocks further triggers until that turn ends. When the level
 * completes or fails, the component destroys itself.
 */
using UnityEngine;
using System.Collections;

public class LevelAngle : LevelObject
{	
	public const int EVENT_ACTION = 0;
	
	public const int EVENT_ACTION_IS_COMPLETE = 0;
	
	[SerializeField]
	public int speed = 2;
	private int num_turn = 1;
	private Vector3[] rotateVector = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 90f),
		new Vector3(0f, 0f, 180f),
		new Vector3(0f, 0f, 270f)
	};
	
	public bool rotateToLeft = false;
	private bool isRotating = false;
	
	public override void configurate()
	{
		base.configurate();
		if(rotateToLeft)
		{
			// Turning left, the first target is 270 degrees rather than 90.
			num_turn = 3;
		}
	}
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		NotificationCenter.getI.addCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback("levelFailed", onLevelEnded);
		
		if(levelItem.ownEventsEnable[EVENT_ACTION])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		
		NotificationCenter.getI.removeCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback("levelFailed", onLevelEnded);
		
		if(levelItem.ownEventsEnable[EVENT_ACTION])
		{	
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}
	
	private void action(Object sender_in)
	{
		// A trigger that arrives mid-turn is dropped, not queued.
		if(isRotating)
		{
			return;
		}
		Vector3 rotation = rotateVector[num_turn];
		isRotating = true;
		PlaySound("angle_rotate");
		StartCoroutine(Rotate(rotation));
	}
	
	private IEnumerator Rotate(Vector3 rotation)
    {
        while(isRotating)
        {
            transform.Rotate(new Vector3(0f, 0f, (rotateToLeft ? -1 : 1) * Time.deltaTime * (speed * 100)));
			// Within 4 degrees counts as arrived; at speed 2 a frame turns about 200 degrees per
			// second, backwards for a left turn.
			if(Mathf.Abs(transform.localEulerAngles.z - rotation.z) < 4)
			{
				isRotating = false;
			}
			yield return null;
        }
        // Target 0 is snapped by resetting to identity; other targets rotate through the remaining
        // difference, so z 91.5 aiming at 90 rotates by -1.5.
        if(num_turn == 0)
		{
			transform.rotation = Quaternion.identity;
		}
		else
		{
			transform.Rotate(0f, 0f, rotation.z - transform.localEulerAngles.z);
		}
		if(rotateToLeft)
		{
			num_turn--;
		}
		else
		{
			num_turn++;
		}
		// Wraps num_turn into 0 to 3: turning right goes from 3 to 0, turning left from 0 to 3.
		if(num_turn > 3)
		{
			num_turn = 0;
		}
		else if(num_turn < 0)
		{
			num_turn = 3;
		}
		isRotating = false;
    }	
	
	protected void onLevelEnded(object sender_in)
	{
		StopCoroutine("Rotate");
		// Destroys only this component; the object stays in its current pose.
		Destroy(this);
	}	
}
