/*
 * Controls pausing and finishing a level through NotificationCenter messages. Escape posts
 * "pause_button_pressed", which stops time and sounds and shows the pause panel, and
 * "to_close_pause_menu" reverses that. On "level_completed" it either asks for the next level
 * straight away or shows the result panel and saves the score. Callbacks are added in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;

public class Level : MonoBehaviour 
{
	bool isPaused = false;
	
	void Awake()
	{
		NotificationCenter.getI.addCallback("pause_button_pressed", pauseLevel);
		NotificationCenter.getI.addCallback("level_completed", levelCompleted);
		NotificationCenter.getI.addCallback("to_close_pause_menu", closePauseMenu);
	}
	
	private void pauseLevel(object sender_in = null)
	{	
		SoundsManager.getI().callAction("allsounds_pause");
		Time.timeScale = 0;
		isPaused = true;
		this.transform.FindChild("UI").FindChild("level_pause_ui").gameObject.SetActive(true);
		// The panel is moved to the same fixed local position each time it opens.
		this.transform.FindChild("UI").FindChild("level_pause_ui").localPosition = new Vector3(4.8f, 3.2f, -2);
	}
	
	private void closePauseMenu(object sender_in = null)
	{
		Time.timeScale = 1;
		SoundsManager.getI().callAction("allsounds_unpause");
		isPaused = false;
		this.transform.FindChild("UI").FindChild("level_pause_ui").gameObject.SetActive(false);
	}
	
	private void levelCompleted(object sender_in)
	{
		SoundsManager.getI().callAction("allsounds_stop");
		
		// In chapter 0 the first levels skip the result panel: for level 2 it posts
		// "to_next_level" and returns without saving results or touching the time scale.
		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel < 4)
		{
			NotificationCenter.getI.postNotification("to_next_level", this);
			return;
		}
		
		// Resets time scale and the pause flag so a completion that arrives while paused leaves
		// the game running.
		Time.timeScale = 1;
		isPaused = false;
		
		this.transform.FindChild("UI").FindChild("gameplay_ui_container").gameObject.SetActive(false);
		this.transform.FindChild("UI").FindChild("level_complete_panel").gameObject.SetActive(true);
		SavesManager.getI.saveLevelResults(Game.getI.currentChapter, Game.getI.currentLevel, LevelParams.getInstance().getNumOfStars(), LevelParams.getInstance().getIsPuzzleCollected(), LevelParams.getInstance().isHelped);
	}
	
	void Update ()
    {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			NotificationCenter.getI.postNotification("pause_button_pressed", this);
		}
    }
	
	void OnDestroy()
	{
		NotificationCenter.getI.removeCallback("pause_button_pressed", pauseLevel);
		NotificationCenter.getI.removeCallback("level_completed", levelCompleted);
		NotificationCenter.getI.removeCallback("to_close_pause_menu", closePauseMenu);
	}
}
