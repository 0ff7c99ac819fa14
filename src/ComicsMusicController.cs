/*
 * On scene start, plays the current chapter's comics track through the shared PlaylistController
 * object's EventSounds: the "intro" track at level 1, the "outro" track at level 25. It does
 * nothing when music is switched off in the saves or no PlaylistController object exists.
 */
using UnityEngine;

public class ComicsMusicController : MonoBehaviour
{
	private PlaylistController plc = null;
    // Use this for initialization
    void Start()
    {


		// Music off in the saves ends this early, so no comics track is queued.
		if (SavesManager.getI.getMusic() == false)
             return;//music off -> quit
		if(GameObject.Find("PlaylistController"))
		{
			plc = GameObject.Find("PlaylistController").GetComponent<PlaylistController>();
			if(plc)
				{
				// The event name is the prefix plus the chapter number, e.g. chapter 3 at level 1
				// sends "intro3". Any level other than 1 or 25 sends nothing.
				if(Game.getI.currentLevel ==1)//start music in comics
				{
                     plc.gameObject.GetComponent<EventSounds>().ReceiveEvent("intro" + Game.getI.currentChapter, Vector3.zero);
				}
				else if (Game.getI.currentLevel == 25) //finish music in comics
				{
                    plc.gameObject.GetComponent<EventSounds>().ReceiveEvent("outro" + Game.getI.currentChapter, Vector3.zero);
					
				}
				
				}
		}
    }

}
