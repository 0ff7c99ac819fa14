/*
 * Holds per-level state for the current chapter and level, and sets up the level's sound objects.
 * Awake registers for star and puzzle notifications and reads the level's puzzle settings from
 * LevelsConfigManager and SavesManager. Star and puzzle pickups then update the counters that the
 * getters expose, and OnDestroy removes both callbacks. Start makes sure an EventSounds object
 * exists and hands music over to the PlaylistController through the "PlayLevelMusic" notification.
 * Each frame it strips the sprites from objects tagged "debug" on platforms other than the Windows
 * and macOS editor or player.
 */
using UnityEngine;
using System;
using System.Xml;

public class LevelParams : MonoBehaviour {
    
    private int _numOfFoundedStars = 0;//количество звезд
    private bool _isPuzzleCollected = false;//был ли подобран паззл
    private bool _isHelped = false;//незадействованна
    public bool bobBeginOnEnter = true;
	public bool toShowDebug =true;
	public bool toOpenDoor = true;

	public string lang = string.Empty;

	public bool enableSoundsInLevel = false;

	[HideInInspector]
	public bool isLevelWithPuzzle = false; // есть ли пазл на данном уровне
	[HideInInspector]
	public int numOfPuzzle; //какой по счету паззл куда устанавливается
	[HideInInspector]
	public bool isPuzzleWasTakedBefore = false; //был ли подобран ранее данный паззл

    public int getNumOfStars()
    {
        return _numOfFoundedStars;
    }

    public bool getIsPuzzleCollected()
    {
        return _isPuzzleCollected;
    }

    public bool isHelped
    {
        get { return _isHelped; }
        set { _isHelped = value; }
    }
    
    /// <summary>
    /// Runs in Awake so the puzzle fields are filled before other components' Start methods read
    /// them.
    /// </summary>
    void Awake()
    {
        NotificationCenter.getI.addCallback("star_collected", starCollected);
		NotificationCenter.getI.addCallback("puzzle_collected", puzzleCollected);
		checkLevelConfig();
    }
    
	void Start(){
		checkDebug();
		// Creates EventSounds from the Resources prefab and names it so later Find calls match. A
		// copy already placed in the scene is only reported as an error.
		if (GameObject.Find("EventSounds")==null){
			GameObject Event = Instantiate(Resources.Load("Audio/EventSounds")) as GameObject;
			Event.name="EventSounds";
			SoundsManager.getI().callAction("allsounds_unpause");
			//если ивент саунд не стоит на сцене, создаем его, передаем комманду на пуск звуков в него.	
			}
		else
		Debug.LogError("Destroy gameobject in scene -> EventSounds");
		
		// GameMusicController_new picks the level track from "PlayLevelMusic"; the "fadeout" event
		// is then sent to the same object.
		if(GameObject.Find("PlaylistController"))
		{
			NotificationCenter.getI.postNotification("PlayLevelMusic", null);
			GameObject.Find("PlaylistController").GetComponent<EventSounds>().ReceiveEvent("fadeout", Vector3.zero);
		}
	}

    void checkLevelConfig() {
        XmlNode node = LevelsConfigManager.getI.getLevelConfig(Game.getI.currentChapter, Game.getI.currentLevel);
        
        numOfPuzzle = Convert.ToInt32(node.Attributes["puzzle_part_num"].Value);

        // A "puzzle_part_num" of -1 marks a level without a puzzle; any other value is the puzzle
        // slot number.
        isLevelWithPuzzle = (numOfPuzzle == -1) ? false : true;
		
		// The saved "puzzle_taked" attribute counts as taken when it is either "true" or "new".
		isPuzzleWasTakedBefore = SavesManager.getI.getLevelSaves(Game.getI.currentChapter, Game.getI.currentLevel).Attributes["puzzle_taked"].Value == "true" ||
			SavesManager.getI.getLevelSaves(Game.getI.currentChapter, Game.getI.currentLevel).Attributes["puzzle_taked"].Value == "new";
    }
    
    void starCollected(object sender_in) {
        _numOfFoundedStars++;
    }

    void puzzleCollected(object sender_in) {
        _isPuzzleCollected = true;
    }

    /// <summary>
    /// Needs an object named "level_template" carrying this component in the loaded scene.
    /// </summary>
    public static LevelParams getInstance() {
        return GameObject.Find("level_template").GetComponent<LevelParams>();
    }
    
    void OnDestroy() {
        NotificationCenter.getI.removeCallback("star_collected", starCollected);
        NotificationCenter.getI.removeCallback("puzzle_collected", puzzleCollected);
    }

	void checkDebug () {
		checkCollidersDebug();

	}

	void Update(){
		checkDebug();
	}

	void checkCollidersDebug() {
	  // On the Windows and macOS editors and players the debug sprites stay visible; on every
	  // other platform they are removed.
	  if ((Application.platform == RuntimePlatform.WindowsEditor) 
		|| (Application.platform == RuntimePlatform.WindowsPlayer)
		|| (Application.platform == RuntimePlatform.OSXEditor)
		|| (Application.platform == RuntimePlatform.OSXPlayer)
	  ) return;

      GameObject[] debugColliders = GameObject.FindGameObjectsWithTag("debug");
	  for (int i = 0; i < debugColliders.Length; i++)
        {
			Debug.Log(debugColliders[i]);
			// Only the tk2dSprite is destroyed, so the tagged object and its collider remain.
			Destroy(debugColliders[i].GetComponent<tk2dSprite>());
        }
        
	}
}
