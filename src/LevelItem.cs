/*
 * Holds the editor-set data of a level item: flags for graphics, physics and events, and parallel
 * arrays of event names and enable flags that level objects index with their own constants. Start
 * calls configurate, which registers NotificationCenter callbacks only when isEventsObject is set.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour
{
	public GameObject itemContent;
	
	public GameObject rigidbodyObject;
	
	[HideInInspector]
	[SerializeField]
	public bool isGraphixObject = false;
	[SerializeField]
	[HideInInspector]
	public bool isHideGraphix = false;
	[SerializeField]
	[HideInInspector]
	public int graphixType = 0;
	
	[HideInInspector]
	[SerializeField]
	public bool isPhysicsObject = false;
	[HideInInspector]
	[SerializeField]
	public bool isHidePhysix = false;
	
	[SerializeField]
	[HideInInspector]
	public int objectType = 0;
	
	[SerializeField]
	[HideInInspector]
	public bool isEventsObject = false;
	[SerializeField]
	[HideInInspector]
	public bool isHideEvents = false;
	/// <summary>
	/// sendEvents[i] is posted only when sendEventsEnable[i] is true; ownEvents and ownEventsEnable
	/// pair the same way for events the item listens to.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public string[] sendEvents = new string[0];
	[HideInInspector]
	[SerializeField]
	public string[] ownEvents = new string[0];
	[HideInInspector]
	[SerializeField]
	public bool[] sendEventsEnable = new bool[0];
	[HideInInspector]
	[SerializeField]
	public bool[] ownEventsEnable = new bool[0];
	
	[SerializeField]
	[HideInInspector]
	public bool isDebugUp = true;
	
	void Start () 
	{
		configurate();
	}
	
	public virtual void configurate()
	{
		if(isEventsObject)
		{
			addEventsToNotificationCenter();
		}
	}
	
	/// <summary>
	/// Empty here; subclasses override it to add their callbacks.
	/// </summary>
	public virtual void addEventsToNotificationCenter()
	{
	}

}
