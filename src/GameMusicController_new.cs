/*
 * Picks and plays background music on the persistent PlaylistController object by sending event
 * names to its EventSounds. Start registers for the "will_change_scene" and "PlayLevelMusic"
 * notifications, and OnDestroy removes both. Update waits until the PlaylistController reports
 * ready, then starts menu music once. On a scene change, changeScene compares the outgoing scene,
 * the target scene and LastMusic to decide whether to switch tracks. PlayLevelMusic handles the
 * same check once a level has loaded. Scenes listed in namescenes map to the "main_menu" track,
 * and every other scene maps to "chapter_N" for the current chapter.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMusicController_new : MonoBehaviour
{
    /// <summary>
    /// Lookup list for getMusicInScene, IsLevel and checkNewMusicSong. A scene name found here
    /// counts as a menu scene, not a level.
    /// </summary>
    private List<string> namescenes = new List<string>(new string[] { "main_menu", "choose_rooms", "choose_levels", "Comics", "Puzzle", "preload_scene"}); //этих сцен нет в списке глав, и песня в них не будет меняться
                                                                        
    private EventSounds eventSounds;
    private PlaylistController controller;

    /// <summary>
    /// Name of the last event sent through CallAction, compared against the wanted track so the
    /// same song is not restarted.
    /// </summary>
    public string LastMusic = string.Empty;
    public string LastScene = string.Empty;
    public string CurrentScene = string.Empty;
   
    // Use this for initialization
    void Start()
    {
        eventSounds = GetComponent<EventSounds>();
        controller = GetComponent<PlaylistController>();

        NotificationCenter.getI.addCallback("will_change_scene", changeScene);
        NotificationCenter.getI.addCallback("PlayLevelMusic", PlayLevelMusic);
    }

    /// <summary>
    /// Guards Update so AfterStart runs once, on the first frame the PlaylistController is ready.
    /// </summary>
    bool afterStart = false;
    void AfterStart()
    {
        GetCurrentScene();    
        // In preload_scene the track is chosen by changeScene instead, so menu music is not
        // started here.
        if (SavesManager.getI.getMusic() && !matchedScene("preload_scene")) {
			//после отработки музыки , запуск идет через запуск сцены
			CallAction("main_menu");
		
        }
    }

    void Update()
    {
        // Fetched again each frame rather than using the cached controller. Only the first ready
        // frame triggers AfterStart.
        if (GetComponent<PlaylistController>().ControllerIsReady && !afterStart)
        {
            afterStart = true;
            AfterStart();
        }
    }

    //запускает музыку
    public void CallAction(string _name)
    {
        // Every event is recorded, including "music_pause" and "music_resume", so LastMusic can
        // hold a control event instead of a track name.
        LastMusic = _name;
        eventSounds.ReceiveEvent(_name, Vector3.zero);
    }

    //возвращает инстанс музыкального контроллера
    public static GameMusicController_new GetI()
    {
        GameMusicController_new r;
		
        // Reuses the existing object if one is loaded. Otherwise it builds one from the Resources
        // prefab and names it "PlaylistController", so later GameObject.Find calls locate it.
        if (GameObject.Find("PlaylistController"))
            r = GameObject.Find("PlaylistController").GetComponent<GameMusicController_new>();
        else
        {
            UnityEngine.Object playlistControllerAsObject = Resources.Load("Audio/PlaylistController");
            GameObject temp = Instantiate(playlistControllerAsObject) as GameObject;
            temp.name = "PlaylistController";
            r = temp.GetComponent<GameMusicController_new>();
        }
        return r;
    }
    //при вызове СМЕНЫ СЦЕНЫ смотрим нужно ли менять песню
    void changeScene (Object sender_in) {
        // LastScene is the scene being left and CurrentScene is the scene GlobalScenesManager is
        // about to load.
        LastScene = Application.loadedLevelName;
        CurrentScene = GlobalScenesManager.instance.currentLevel;
        // Leaving menu music for a level through preload_scene starts that chapter's track at
        // once.
        if(SavesManager.getI.getMusic() && matchedScene("preload_scene") && fromHomeNotSearchSound())
            CallAction("chapter_"+Game.getI.currentChapter);
		if(SavesManager.getI.getMusic() && matchedScene("preload_scene") )
        {
			// The other case plays a track only when it differs from LastMusic and is the menu
			// track, i.e. the player is heading back to a menu scene.
			if (!fromHomeNotSearchSound() && CurrentScene != LastScene && getMusicInScene(CurrentScene) != LastMusic && getMusicInScene(CurrentScene) == "main_menu")
			singSongInLevel();
        }
	}
    void PlayLevelMusic(Object sender_in) {
        // Called after a level loads. For example, if LastMusic is "main_menu" and the new scene
        // is not in namescenes with chapter 2, then "chapter_2" differs from it and is played.
        if (SavesManager.getI.getMusic() && CurrentScene != LastScene && getMusicInScene(CurrentScene) != LastMusic)
            singSongInLevel();
    }

    void checkNewMusicSong()
    {
        // A scene listed in namescenes keeps the current music, except "Comics", which picks intro
        // at level 0 and outro at level 25. Any unlisted scene plays the chapter track.
        foreach (string item in namescenes)
        {
            if (item == GlobalScenesManager.instance.currentLevel)
            {
                if (item == "Comics")
                {
                    if (Game.getI.currentLevel==0)
                        CallAction("intro" + Game.getI.currentChapter);
                    else if (Game.getI.currentLevel==25)
                        CallAction("outro" + Game.getI.currentChapter);
                }
				
                return;
            }
        }
        CallAction("chapter_" + Game.getI.currentChapter);
    }
    
    public void switchMusicState(bool state)
    {
        //выключение музыки (и звуков)
        if (state)
        {
            // Resume only if the scene has not changed since the pause. Otherwise checkLastMusic
            // has already started the right fresh track.
            if (checkLastMusic())
           {
			CallAction("music_resume");
            // CallAction just set LastMusic to "music_resume", so it is put back to the scene's
            // real track for later comparisons.
            LastMusic = getMusicInScene(CurrentScene);
			}
        }
        else
        {
            // Records the scene at pause time so a later resume can tell whether the player moved
            // on.
            LastScene = GetCurrentScene();
            CallAction("music_pause");
            
        }
    }

    bool checkLastMusic()
    {
        //переключаемся с превьюшки в меню или на уровень
        if (GetCurrentScene() != LastScene)
        {
            // IsLevel decides between the chapter track and the menu track for the new scene.
            // Returning false tells the caller not to send "music_resume".
            if (IsLevel())
                CallAction("chapter_" + Game.getI.currentChapter);
            else
                CallAction("main_menu");

            return false;
        }
        return true;
    }
	
    void singSongInLevel(){
		// When the loaded scene is main_menu, the track follows the scene GlobalScenesManager is
		// loading. Otherwise it follows CurrentScene.
		if( UnityEngine.Application.loadedLevelName == "main_menu" && namescenes.Contains("preload_scene"))
		{
		CallAction(getMusicInScene(GlobalScenesManager.instance.currentLevel));
		}
		else
		CallAction(getMusicInScene(CurrentScene));
		
	}
    string GetCurrentScene()
    {
        CurrentScene = Application.loadedLevelName;
        return CurrentScene;
    }

    bool IsLevel()
    {
        foreach (string item in namescenes)
        {
            if (item == Application.loadedLevelName)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Maps a scene name to a track name. "Comics" gives "main_menu", and an unlisted scene with
    /// chapter 4 gives "chapter_4".
    /// </summary>
    string getMusicInScene(string n_scene)
    {
        foreach(string item in namescenes)
        {
           if(n_scene == item)
            {
              return "main_menu";
            }
            
        }
        return "chapter_" + Game.getI.currentChapter;
    }
	
	// True when menu music plays and the scene being loaded is a level: its chapter's track starts at once.
	bool fromHomeNotSearchSound(){
		return LastMusic == "main_menu" && getMusicInScene(CurrentScene) != "main_menu";
	}

	bool matchedScene(string sname){
		return Application.loadedLevelName == sname;
	}
	
	void OnDestroy() {
        NotificationCenter.getI.removeCallback("will_change_scene", changeScene);
        NotificationCenter.getI.removeCallback("PlayLevelMusic", PlayLevelMusic);
    }
	
}
