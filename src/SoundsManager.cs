/*
 * Gives access to a SoundsManager on a persistent MasterAudio object and plays named sound events
 * through MasterAudio. getI finds or creates both that object and an EventSounds object on every
 * call. callAction plays nothing when sounds are turned off in the saves.
 */
using UnityEngine;

public class SoundsManager : MonoBehaviour {

	 public  EventSounds eventSounds;

  static public  SoundsManager getI()
    {
	SoundsManager manager;
	if(GameObject.Find("MasterAudio"))
    {
		manager = GameObject.Find("MasterAudio").GetComponent<SoundsManager>() ;
    }
		else{
		// With no MasterAudio object present, the prefab is instantiated, kept across scene loads
		// and renamed so that later Find calls locate it.
		Object  asset = Resources.Load("Audio/MasterAudio");
		GameObject master = Instantiate(asset) as GameObject;
		DontDestroyOnLoad(master);
		master.name = "MasterAudio";
		manager = master.GetComponent<SoundsManager>();
	}
		if (GameObject.Find("EventSounds") == null)
        {
			GameObject eventsound = Instantiate(Resources.Load("Audio/EventSounds")) as GameObject ;
			eventsound.name = "EventSounds";
			manager.eventSounds = eventsound.GetComponent<EventSounds> ();
			Debug.Log("Created new EventSound");
        }

		else{

			manager.eventSounds = GameObject.Find ("EventSounds").GetComponent<EventSounds>() ;
		}
		return manager;
	}
	
	public void callAction(string actionName){
		if (!SavesManager.getI.getSounds())
		{
			return ; }
		// A temporary custom event is created, fired at the origin through eventSounds, then
		// deleted, so no event stays registered afterwards.
		MasterAudio.CreateCustomEvent(actionName, MasterAudio.CustomEventReceiveMode.Always, 0f , true) ;
		eventSounds.ReceiveEvent(actionName, Vector3.zero) ;
		MasterAudio.DeleteCustomEvent(actionName) ;	

		}

	public void stopSoundsInGroup(string groupName)
	{
		// Only in the editor can a level's enableSoundsInLevel flag stop the group from being
		// stopped.
		if (Application.isEditor && !LevelParams.getInstance().enableSoundsInLevel) 
		{
			return;
		}
			MasterAudio.StopAllOfSound(groupName);
	
	}

}
