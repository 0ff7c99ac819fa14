/*
 * Turns the object by a pointer drag. configurate hooks the touch zone's press to start a drag.
 * While the drag lasts, Update calls follow each frame and ends the drag when the left button is
 * released. follow rotates the object by the pointer's change of angle around the object's
 * position and counts whole turns in rotatingCounter. It stores the total rotation, in turns, in
 * value and posts the change event whenever the angle moved.
 */
using UnityEngine;

public class LevelRotatatedUI : LevelObject
{
	public const int EVENT_CHANGED = 0;

	public const int EVENT_TO_SWITH_ACTIVE = 0;

	public float value;
	public float rotatingCounter;
	
	/// <summary>
	/// -1 lets only negative steps through, 1 only positive ones, and any other value allows both.
	/// </summary>
	public int rotationRules;

	protected tk2dUIItem touchZone;

	bool isActiveNow = false;

	float lastAngle;

	float rotationCompensation = 0f;

	float lastX;

	/// <summary>
	/// Configurates the Component
	/// </summary>
	public override void configurate()
	{
		base.configurate();

		touchZone = this.GetComponent<tk2dUIItem>();

		touchZone.OnDown += onMouseDown;
	}

	public virtual void onMouseDown()
	{
		isActiveNow = true;
	}

	public virtual void onMouseUp()
	{
		PlaySound("Stop_Wheel_Rotate");
	}

	void Update()
	{
		if(isActiveNow)
		{
			PlaySound("Wheel_Rotate");
			follow();
		}

		// Release is read from Input rather than from the touch zone, so a drag ends even when the
		// pointer has left the object; clearing the compensation makes the next grab capture a
		// fresh offset.
		if(Input.GetMouseButtonUp(0) && isActiveNow)
		{
			isActiveNow = false;
			rotationCompensation = 0f;
			onMouseUp();
		}
	}

	void follow()
	{
		var pos = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition);

		//Угол, под которым обект повёрнут
		var rotAngle = transform.eulerAngles.z;

		//Вычисляем вспомогательные катеты
		var deltaY = pos.y - transform.position.y;
		var deltaX = pos.x - transform.position.x;

		// Dividing the Atan2 result in radians by π/180 gives the pointer's angle in degrees.
		var pointAngle = Mathf.Atan2(deltaY, deltaX) / 0.017453292f;

		//На самом первом проходе приравниваем rotCompensation к разнеце
		if(rotationCompensation == 0)
		{
			// Zero marks a fresh grab: the offset between pointer and object is kept, so the
			// object doesn't snap to face the pointer. E.g. object at 10° and pointer at 40° store
			// 30; when the pointer moves to 50° the step is 50 - 10 - 30 = 10°.
			rotationCompensation = (pointAngle - rotAngle);
		}

		//Вычисляем градусы, на которые необходимо повернуть объект
		float angDelta = pointAngle - rotAngle - (rotationCompensation);
		// Brought into -180..180, so the rules below see the real direction of the step.
		angDelta = (angDelta % 360f + 540f) % 360f - 180f;

		// E.g. a raw step of 350° normalizes to (890 % 360) - 180 = -10°, so with rotationRules 1
		// it is dropped.
		if(angDelta > 0 && rotationRules == -1)
		{
			return;
		}

		if(angDelta < 0 && rotationRules == 1)
		{
			return;
		}

		transform.Rotate(0f, 0f, angDelta);

		// Passing 0° from above 330° to below 30° adds a turn, and the reverse removes one. E.g.
		// counter 1 and angle 90° give value (90 + 360) / 360 = 1.25.
		if(transform.eulerAngles.z > 0)
		{
			if(transform.eulerAngles.z < 30f && lastAngle > 330f)
			{
				rotatingCounter++;
			}
		} 
		if(transform.eulerAngles.z > 330f)
		{
		    if(lastAngle < 30f)
			{
		        rotatingCounter--;
		    }
		}
		value = (transform.eulerAngles.z + 360f * rotatingCounter)/360f;
		lastAngle = transform.eulerAngles.z;

		// rotAngle is the angle before this frame's step, so the event fires only when the object
		// actually turned.
		if(rotAngle != lastAngle)
		{
			if (this.levelItem.sendEventsEnable [EVENT_CHANGED]) 
			{
				NotificationCenter.getI.postNotification(this.levelItem.sendEvents[EVENT_CHANGED], this);
			} 
		}
	}
}
