/*
 * Base for level objects: Start calls configurate, which finds the LevelItem and registers
 * notification callbacks only for event objects, and OnDestroy unregisters them. Sound helpers
 * play through SoundsManager when EnableSounds is set.
 */
using UnityEngine;
using System.Collections;

public class LevelObject : MonoBehaviour 
{	
	[SerializeField]
	public string objectPrefabPath;
	[HideInInspector]
	public LevelItem levelItem;
	
	public bool isRefreshAll = true;
    public bool EnableSounds = true;
	
	void Start()
	{
		configurate();	
	}
	
	public virtual void configurate()
	{
        levelItem = GetComponent<LevelItem>();

		if (levelItem.isEventsObject)
			addEventsToNotificationCenter();
	}
	
	public virtual void addEventsToNotificationCenter()
	{
		
	}
	
	void OnDestroy()
	{
		// levelItem is still null if Start never ran, so it is looked up before removal.
		if (levelItem == null)
            levelItem = GetComponent<LevelItem>();
		removeEventsFromNotificationCenter();
	}
	
	protected virtual void removeEventsFromNotificationCenter()
	{
		
	}
	
	public virtual void PlaySound(string _name)
	{
        if (!EnableSounds)
            return;
		SoundsManager.getI().callAction( _name );
	}

    /// <summary>
    /// EnableSounds is checked at call time, not when the delayed sound plays.
    /// </summary>
    public virtual void DelayPlaySound(string _name, float delay)
    {
        if (!EnableSounds)
            return;

        StartCoroutine(delaysound(_name, delay));
    }

    IEnumerator delaysound(string _name, float delay)
    {
        yield return new WaitForSeconds(delay);
        SoundsManager.getI().callAction(_name);
    }
}
