/*
 * Pressure button whose first "colliders" child reports bodies through ColliderExtension; the
 * first qualifying body presses it. It unpresses when the last body leaves only if isReturnButton,
 * and otherwise stays pressed. Press and unpress each post their notifications, play an animation
 * and a sound, and raise a C# event.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

public class LevelPhysicsButton : LevelObject 
{	
	/// <summary>
	/// Indices into levelItem.ownEvents.
	/// </summary>
	public const int EVENT_BUTTON_PRESS = 0;
	public const int EVENT_BUTTON_UNPRESS = 1;
	/// <summary>
	/// Indices into levelItem.sendEvents; IS_CHANGED is posted on both press and unpress.
	/// </summary>
	public const int EVENT_BUTTON_IS_PRESSED = 0;
	public const int EVENT_BUTTON_IS_UNPRESSED = 1;
	public const int EVENT_BUTTON_IS_CHANGED = 2;
	
	public event Action<LevelPhysicsButton> onPressed_evnt;	
	public event Action<LevelPhysicsButton> onUnpressed_evnt;	

	public bool isReturnButton;
	bool isPressed;
	/// <summary>
	/// Distinct colliders counted as resting on the button.
	/// </summary>
	System.Collections.ArrayList currentColliders;
	Collider2D buttonCollider;
	tk2dSpriteAnimator spriteAnimator;
	ColliderExtension colliderExtension;
	
	public override void configurate()
	{
		base.configurate();

		currentColliders = new System.Collections.ArrayList();
		buttonCollider = transform.FindChild("colliders").GetChild(0).GetComponent<Collider2D>();
		colliderExtension = buttonCollider.gameObject.GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
		colliderExtension.onColliderExit_evnt += onTriggerExit2D;
		spriteAnimator = transform.FindChild("graphics").GetComponent<tk2dSpriteAnimator>();
	}

	void onTriggerEnter2D(Collider2D collider_in)
	{
        // Ignores colliders under "physics_states" and bodies whose parent or grandparent
        // Rigidbody2D is kinematic; only the step from zero to one counted collider presses.
        if (collider_in.transform.parent.name == "physics_states")
                 return;
        if (collider_in.transform.parent.rigidbody2D != null && collider_in.transform.parent.rigidbody2D.isKinematic)
			return;
		if (collider_in.transform.parent.parent.rigidbody2D != null && collider_in.transform.parent.parent.rigidbody2D.isKinematic)
			return;
		if (!currentColliders.Contains(collider_in))
			currentColliders.Add(collider_in);
		else
			return;
		
		if (currentColliders.Count == 1)
			buttonPressed();
	}
	
	void onTriggerExit2D(Collider2D collider)
	{
        if (collider.transform.parent.name == "physics_states")
			return;
		
        // A collider filtered out on entry is not in the list, so its exit only reaches the empty
        // check, where buttonUnpressed returns if the button is not pressed.
        if (currentColliders.Contains(collider))
			currentColliders.Remove(collider);
        if (isReturnButton && currentColliders.Count <= 0)
		{
			buttonUnpressed();
		}
	}
	
	/// <summary>
	/// isPressed makes repeated calls no-ops. With toUnpress on a return button the unpress follows
	/// after 0.5 seconds, whether or not bodies still rest on it.
	/// </summary>
	public void buttonPressed(bool toUnpress = false)
	{
		if (isPressed)
			return;
		isPressed = true;
		
		if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_PRESSED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_PRESSED], this);
		if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_CHANGED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_CHANGED], this);

		spriteAnimator.Play("press");

		if (onPressed_evnt != null)
			onPressed_evnt(this);

		PlaySound("ButtonGround_On");

        if (toUnpress && isReturnButton)
        {
			Debug.Log("buttonUnpressed will");
            Invoke("buttonUnpressed", 0.5f);
        }
	}
	
	/// <summary>
	/// Returns at once when the button is not pressed, so each unpress reports only once.
	/// </summary>
	public void buttonUnpressed()
	{
		if (!isPressed)
			return;
		isPressed = false;
		
		if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_UNPRESSED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_UNPRESSED], this);
		if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_CHANGED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_CHANGED], this);
		
		spriteAnimator.Play("unpress");

		if (onUnpressed_evnt != null)
			onUnpressed_evnt(this);

		PlaySound("ButtonGround_Off");
	}

	void pressButton(UnityEngine.Object sender_in)
	{
			buttonPressed();
	}	
	
	void unpressButton(UnityEngine.Object sender_in)
	{
			buttonUnpressed();
	}
	
	public bool pressed()
	{
		return isPressed;
	}
}
