/*
 * Routes scene changes: the target scene name is stored in currentLevel, along with the isReloaded
 * and isBlack flags. loadScene then resets the time scale and asynchronously loads only
 * preload_scene. The shop and comics paths load their scenes directly instead. Three routes are
 * reached through NotificationCenter callbacks, which are registered when the static instance is
 * constructed on first use of the class.
 */
using UnityEngine;

public class GlobalScenesManager
{
	
	public GlobalScenesManager () {
		_instance = this;
		NotificationCenter.getI.addCallback("reload_level", reloadCurrentLevel);
		NotificationCenter.getI.addCallback("to_levels_menu", toLevelsMenu);
		NotificationCenter.getI.addCallback("to_next_level", toNextLevel);
	}
	
	private static GlobalScenesManager _instance = new GlobalScenesManager();
	public static GlobalScenesManager instance { get { return _instance; } }
	
	private string _currentLevel = "none";
	private bool _isReloaded;
	private bool _isBlack;
	
	public string currentLevel { 
		get { return _currentLevel; }
	}
	
	public bool isReloaded {
		get { return _isReloaded; }
	}
	public bool isBlack {
		get { return _isBlack; }
	}
	
	public void loadLevelWithName(string name_in) {
		_currentLevel = name_in;
		_isReloaded = false;
		loadScene();
	}
	
	private void reloadCurrentLevel(object sender_in) {
		_currentLevel = Application.loadedLevelName;
		_isReloaded = true;
		loadScene();
	}
	
	private void loadScene() {
		Time.timeScale = 1f;
		Application.LoadLevelAsync("preload_scene");
	}
	
	public void toLevelsMenu(object sender) {
		_isReloaded = false;
		if(Game.getI.currentChapter == 0) {
			// Leaving chapter 0 switches to chapter 1 only if room 1 is already marked available,
			// then always opens the rooms menu.
			if(SavesManager.getI.getRoomSaves(1).Attributes["is_available"].Value == "true") {
				Game.getI.currentChapter = 1;
			}
			toRoomsMenu(this); 
		}
		else {
			_currentLevel = "choose_levels";
			loadScene();
		}
	}
	
	public void toRoomsMenu(object sender) {
		_isReloaded = false;
		_currentLevel = "choose_rooms";
		loadScene();
	}
	
	public void toMainMenu(object sender) {
		_isReloaded = false;
		_currentLevel = "main_menu";
		loadScene();
	}
	
	public void toPuzzleMenu(object sender) {
		_isReloaded = false;
		_currentLevel = "Puzzle";
		loadScene();
	}
	
	public void toShopMenu(object sender) {
		_isReloaded = false;
		Time.timeScale = 1f;
		Application.LoadLevelAsync("Shop");	
	}
	
	
	private void toNextLevel(object sender_in) {
		_isReloaded = false;
		// Order matters: chapter 0, level 4 jumps to chapter 1's rooms menu first; level 25 opens
		// Comics without advancing; level 30 returns to the menu. Otherwise the level advances,
		// e.g. chapter 2, level 7 becomes 8, and that level's path attribute names the scene.
		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel == 4) {
			Game.getI.currentChapter = 1;
			Game.getI.currentLevel = 0;
			toRoomsMenu(this);
			return;
		}
		if (Game.getI.currentLevel == 25)
		{
			Application.LoadLevelAsync("Comics");
			
		}	
		else{
			if (Game.getI.currentLevel == 30)
			{
				toLevelsMenu(this);
				return;
			}
			Game.getI.currentLevel++;
			Debug.Log(Game.getI.currentLevel);
			_currentLevel = LevelsConfigManager.getI.getLevelConfig(Game.getI.currentChapter, Game.getI.currentLevel).Attributes["path"].Value;
			loadScene();
		}
	}
	
	public void loadLevel(bool isBlack_in = false) {
		_isBlack = isBlack_in;
		_currentLevel = LevelsConfigManager.getI.getLevelConfig(Game.getI.currentChapter, Game.getI.currentLevel).Attributes["path"].Value;
		loadScene();
	}
	
}
