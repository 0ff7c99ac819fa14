/*
 * Swaps a button's sprite among buttonName + "_up", "_over" and "_down" as the pointer hovers and
 * presses, and plays a tap sound on press. On release it posts eventWillSend through
 * NotificationCenter when that is not empty. isEnabled false turns all of this off.
 */
using UnityEngine;

public class UI_Button : MonoBehaviour 
{
	public tk2dSprite graphix;

	public string buttonName;

	public string eventWillSend = string.Empty;

	[HideInInspector]
	public bool isEnabled = true;

	void Start () 
	{
		// An object named "secret_button" wires no handlers and never reacts.
		if(name == "secret_button")
		{
			return;
		}

		if(graphix == null)
		{
			graphix = this.GetComponent<tk2dSprite>();
		}

		this.GetComponent<tk2dUIItem>().OnHoverOver += onHoverOver;

		this.GetComponent<tk2dUIItem>().OnHoverOut += onHoverOut;

		this.GetComponent<tk2dUIItem>().OnDown += onButtonDown;

		this.GetComponent<tk2dUIItem>().OnUp += onButtonUp;
	}

	void onHoverOver()
	{
		if(!isEnabled)
		{
			return;
		}

		graphix.SetSprite(buttonName + "_over");
	}

	void onHoverOut()
	{
		if(!isEnabled)
		{
			return;
		}

		graphix.SetSprite(buttonName + "_up");
	}

	void onButtonDown()
	{
		if(!isEnabled)
		{
			return;
		}

		SoundsManager.getI().callAction("i_tap");

		graphix.SetSprite(buttonName + "_down");
	}

	void onButtonUp()
	{
		if(!isEnabled)
		{
			return;
		}

		graphix.SetSprite(buttonName + "_up");

		if(eventWillSend != string.Empty)
		{
			NotificationCenter.getI.postNotification(eventWillSend, this);
		}
	}
}
