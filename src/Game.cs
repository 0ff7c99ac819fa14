/*
 * Holds the level number in memory, while chapter and skin live in SavesManager's saves XML;
 * currentSkin re-reads that XML on every access, and constructing any Game replaces the getI
 * instance.
 */
using UnityEngine;

public class Game
{
	private string _currentSkin = string.Empty;
	public int currentLevel = 4;
	
	public Game () {
		mgr = this;
	}
	
	private static Game mgr = new Game();
	
	public static Game getI {
		get { return mgr; }
	}
	
	public string currentSkin {
		get {
			getSkinsConfig();
			return _currentSkin;
		}
	}
	
	public int currentChapter {
		get { 	
			return SavesManager.getI.getCurrentChapter();
		}
		set {
			SavesManager.getI.setCurrentChapter(value);
		}
	}
	
	
	private void getSkinsConfig() {
		_currentSkin = SavesManager.getI.getSkinsConfig().SelectSingleNode("./@current_skin").Value;
	}
}
