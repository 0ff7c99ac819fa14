/*
 * Builds the level selection screen for the current chapter. Start reads the chapter's level list
 * from the levels_config XML resource and fills the slots from each level's config and saves:
 * levels up to 25 go to Levels in order, later ones to bonusLevels. It also sets the decor and the
 * star and puzzle totals. A click on a level or the back button shows the loading layer created in
 * Awake. Only once that layer has fully appeared does restartLayerShowed switch scenes according
 * to nextMenu. Update shows a lock message while the pointer is over the unlock button.
 */
using UnityEngine;
using System.Xml;
using System;

public class UI_ChooseLevels : MonoBehaviour 
{
	private string chapterPath;
	public GameObject roomDecor;
	public GameObject lockedLevels;
	public tk2dUIItem unlockLevelsButton;
	public GameObject lockLayer;

	public UI_ChooseLevelsItem[] Levels;
	public UI_ChooseLevelsItem[] bonusLevels;

	public tk2dTextMesh totalStarsText;
	public tk2dTextMesh totalPuzzlesText;
	public tk2dUIItem toRoomsMenuButton;

	int totalPuzzlesProgress;

	RestartLayer restartLayer;
	tk2dUIItem clickedLevelItem;

	string nextMenu;

	bool isHover = false;

	void Awake()
	{
		hideRestartLayer();
	}

	void hideRestartLayer()
	{
		// Default arguments give a loading layer that is not shown on start, so its Start plays
		// the disappearance.
		restartLayer = RestartLayer.add( );
	}

	void Start()
	{
		SoundsManager.getI().callAction( "allsounds_unpause" );

		toRoomsMenuButton.OnUp += toRoomsMenuButtonClicked;

		loadConfig();
	}

	void loadConfig()
	{
		TextAsset textAsset = Resources.Load<TextAsset>(@"levels_config");

		XmlDocument xmlDoc = new XmlDocument();

		xmlDoc.LoadXml(textAsset.text);

		// The chapter node is found by position: the second child of the document, then its child
		// at index currentChapter.
		XmlNodeList nodes = xmlDoc.ChildNodes[1].ChildNodes[Game.getI.currentChapter].ChildNodes;

		chapterPath = xmlDoc.ChildNodes[1].ChildNodes[Game.getI.currentChapter].SelectSingleNode("./@path").Value;

		createChooseLevelItems(nodes);

		correctUI();
	}

	void correctUI()
	{
		roomDecor.transform.FindChild("room_decor_1").gameObject.SetActive(false);
		roomDecor.transform.FindChild("room_decor_2").gameObject.SetActive(false);
		roomDecor.transform.FindChild("room_decor_3").gameObject.SetActive(false);
		roomDecor.transform.FindChild("room_decor_4").gameObject.SetActive(false);

		// Decor children are named by chapter number, e.g. chapter 2 keeps room_decor_2.
		roomDecor.transform.FindChild("room_decor_" + Game.getI.currentChapter.ToString()).gameObject.SetActive(true);

		// Destroy takes effect at the end of the frame, so childCount and the indexes stay stable
		// while this loop runs.
		for(int i = 0; i < roomDecor.transform.childCount; i++)
		{
			if(!roomDecor.transform.GetChild (i).gameObject.activeInHierarchy)
			{
				Destroy(roomDecor.transform.GetChild (i).gameObject);
			}
		}

		// The totals read as collected/90 for stars and collected/12 for puzzle parts.
		totalStarsText.text = SavesManager.getI.getNumOfCollectedStarsInChapter(Game.getI.currentChapter) + "/" + (15 * 6);

		totalStarsText.Commit();

		totalPuzzlesText.text = SavesManager.getI.getNumCollectedPuzzleItems( Game.getI.currentChapter ) + "/" + 12;

		totalPuzzlesText.Commit();
	}

	void createChooseLevelItems(XmlNodeList levelsList_in)
	{
		UnityEngine.Object levelPrefab = Resources.Load("prefabs/UI/choose_levels/choose_level_item");

		//Обнуляем
		int firstLevelInY = 0;

		//Обнудяем
		int levelNum = 1;
		
		float itemScale;

		float sizeRatio = tk2dCamera.Instance.ScreenCamera.pixelWidth / tk2dCamera.Instance.ScreenCamera.pixelHeight;

		Debug.Log(sizeRatio);

		float ideSizeRatio = 1.5f;
		
		if(sizeRatio > ideSizeRatio)
		{
			itemScale = 1.4f * (sizeRatio / ideSizeRatio);
		}
		else
		{
			itemScale = 1.4f * (ideSizeRatio / sizeRatio);
		}

		Debug.Log (tk2dCamera.Instance.forceResolution.y);
		Debug.Log (tk2dCamera.Instance.CurrentResolutionOverride.height);
		Debug.Log (tk2dCamera.Instance.CurrentResolutionOverride.scale);
		float deltaOnResolution;
		if(tk2dCamera.Instance.CurrentResolutionOverride.height == -1)
		{
			deltaOnResolution = -1.02f;
		}
		else
		{
			deltaOnResolution = -1.02f * (tk2dCamera.Instance.CurrentResolutionOverride.height / tk2dCamera.Instance.CurrentResolutionOverride.scale / 640f);
		}

		//Расставляем левели
		int currentLevelInd = 0;
		foreach(XmlNode node in levelsList_in)
		{
			// Saves are looked up by chapter and 1-based level number, which advances for every
			// node, bonus levels included.
			XmlNode nodeSave = SavesManager.getI.getLevelSaves(Game.getI.currentChapter, levelNum);

			// A puzzle_part_num of -1 means the level holds no puzzle part; a state of "true" or
			// "new" counts as taken.
			if(Convert.ToInt32(node.Attributes["puzzle_part_num"].Value) != -1)
			{
				if(nodeSave.Attributes["puzzle_taked"].Value == "true" || nodeSave.Attributes["puzzle_taked"].Value == "new")
				{
					totalPuzzlesProgress++;
				}
			}

			// Levels after 25 are bonus levels, e.g. level 26 maps to bonusLevels[0].
			if(levelNum > 25)
			{
				createBonusLevel(nodeSave, levelNum, node);
				levelNum++;
				continue;
			}
			
			// This index counts regular levels placed so far.
			GameObject chooseLevelItemObj = Levels[currentLevelInd].gameObject;

			// Each handler is added once per screen, since this runs only from Start.
			chooseLevelItemObj.GetComponent<tk2dUIItem>().OnUpUIItem += onChooseLevelClick;
			
			chooseLevelItemObj.GetComponent<UI_ChooseLevelsItem>().path = node.SelectSingleNode("./@path").Value;
			
			// The first argument means locked, so it is the inverse of is_available.
			chooseLevelItemObj.GetComponent<UI_ChooseLevelsItem>().configurate(!Convert.ToBoolean(nodeSave.SelectSingleNode("./@is_available").Value), 
			                                                                   Convert.ToInt32(nodeSave.SelectSingleNode("./@stars").Value),
			                                                                   Convert.ToInt32(node.Attributes["puzzle_part_num"].Value),
			                                                                   nodeSave.Attributes["puzzle_taked"].Value,
			                                                                   levelNum,
			                                                                   Game.getI.currentChapter
			                                                                   );
			
			levelNum++;
			
			firstLevelInY = ((levelNum - 1)/5) * 100/100;

			currentLevelInd++;
		}
	}

	void createBonusLevel(XmlNode levelSaves_in, int levelNum_in, XmlNode levelConfig)
	{
		UI_ChooseLevelsItem chooseLevelItem = bonusLevels[levelNum_in - 26];

		chooseLevelItem.GetComponent<tk2dUIItem>().OnUpUIItem += onChooseLevelClick;

		chooseLevelItem.path = levelConfig.SelectSingleNode("./@path").Value;

		// One available bonus level is enough to remove the lock layer and the unlock button for
		// the whole bonus group.
		if(Convert.ToBoolean(levelSaves_in.SelectSingleNode("./@is_available").Value))
		{
			lockLayer.SetActive(false);
			unlockLevelsButton.gameObject.SetActive(false);
		}

		chooseLevelItem.GetComponent<UI_ChooseLevelsItem>().configurate(!Convert.ToBoolean(levelSaves_in.SelectSingleNode("./@is_available").Value), 
		                                                                Convert.ToInt32(levelSaves_in.SelectSingleNode("./@stars").Value),
		                                                                Convert.ToInt32(levelConfig.Attributes["puzzle_part_num"].Value),
		                                                                levelSaves_in.Attributes["puzzle_taked"].Value,
		                                                                levelNum_in,
		                                                                Game.getI.currentChapter
		                                                                );
	}

	void onChooseLevelClick(tk2dUIItem clickedItem_in)
	{
		nextMenu = "level";
		clickedLevelItem = clickedItem_in;

		// events on level open
		if( GameObject.Find("PlaylistController") ){
			// Fades the music in before leaving, only when a PlaylistController object exists.
			GameObject.Find("PlaylistController").GetComponent<EventSounds>().ReceiveEvent("fadein", Vector3.zero);
		}

		// The scene change waits until the layer has finished appearing.
		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show();
	}

	void toRoomsMenuButtonClicked()
	{
		nextMenu = "rooms_menu";

		restartLayer.onShowed_evnt += restartLayerShowed;
		restartLayer.show();
	}

	void restartLayerShowed(RestartLayer layer_in)
	{
		// Unsubscribing first keeps later shows from calling this handler twice.
		restartLayer.onShowed_evnt -= restartLayerShowed;

		switch(nextMenu)
		{
			case "rooms_menu":
			{
				GlobalScenesManager.instance.toRoomsMenu(this);
				break;
			}
			case "puzzle_menu":
			{
				GlobalScenesManager.instance.toPuzzleMenu(this);
				break;
			}

			case "level":
			{
				Game.getI.currentLevel = clickedLevelItem.GetComponent<UI_ChooseLevelsItem>().levelNum;

				// Level 1 opens the "Comics" scene instead of its own path.
				if(Game.getI.currentLevel == 1)
				{
					Application.LoadLevelAsync("Comics");

					return;
				}

				// After the delay, loadLevel loads the clicked item's path.
				Invoke("loadLevel", 0.4f);

				break;
			}
		}
	}

	void loadLevel()
	{
		GlobalScenesManager.instance.loadLevelWithName(clickedLevelItem.GetComponent<UI_ChooseLevelsItem>().path);
	}

	void showLockMessage()
	{
		// isHover is set after the first call, so the messages switch once on entering the button
		// and once, through hideLockMessage, on leaving it.
		if(isHover)
		{
			return;
		}

		unlockLevelsButton.GetComponent<UI_ShowHide>().hideNew();

		unlockLevelsButton.transform.FindChild("text").transform.FindChild("UI_CustomLocalizationText").GetComponent<UI_ShowHide>().showNew();
	}

	void hideLockMessage()
	{
		unlockLevelsButton.GetComponent<UI_ShowHide>().showNew();
		
		unlockLevelsButton.transform.FindChild("text").transform.FindChild("UI_CustomLocalizationText").GetComponent<UI_ShowHide>().hideNew();
	}

	void Update()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit hit;
		
		// The ray reaches 100 units from the main camera, and the button is recognized by its
		// object name.
		if (Physics.Raycast(ray, out hit, 100) && (hit.collider.transform).gameObject.name == "unlock_btn")
		{
			showLockMessage();

			isHover = true;

			return;
		}

		if(isHover)
		{
			hideLockMessage();

			isHover = false;
		}
	}
}
