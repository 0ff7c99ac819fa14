/*
 * Runs the in-level UI, which sends every exit from the level through a transition layer. Start
 * pins UI groups to camera anchors, registers notification callbacks for reload, levels menu and
 * next level, and creates the loading layer. Each request sets navigateType and shows the layer;
 * restartLayerShowed acts on navigateType once the layer has fully appeared. The puzzle route
 * opens a puzzle panel over the layer instead of leaving the scene.
 */
using UnityEngine;

public class UI_Level : MonoBehaviour 
{
	public event System.Action<UI_Level> onPuzzleClosed_evnt;

	public tk2dSprite restartLayer;
	public RestartLayer restartLayerPanel;

	/// <summary>
	/// Stays "restart" until a request changes it, and closing the puzzle sets it back.
	/// </summary>
	private string navigateType = "restart";

	void Start()
	{
		correctUI();

		// The reload request calls restartLayerShow directly, leaving navigateType as it stands.
		NotificationCenter.getI.addCallback("reload_level_request", restartLayerShow);

		NotificationCenter.getI.addCallback("to_levels_menu_request", toLevelsMenu);

		NotificationCenter.getI.addCallback("to_next_level_request", toNextLevel);

		restartLayerPanel = RestartLayer.add();
	}

	void toLevelsMenu(object sender)
	{
		// The time scale is reset because the loading layer's finish is scheduled with Invoke,
		// which runs on scaled time.
		Time.timeScale = 1f;

		restartLayerShow(this);

		// Setting navigateType after show still takes effect, because the layer raises its event
		// only after a delay.
		navigateType = "levels_menu";
	}

	void toNextLevel(object sender)
	{
		SoundsManager.getI().callAction( "allsounds_pause" );

		restartLayerShow(this);

		navigateType = "next_level";
	}

	public void toPuzzle()
	{
		restartLayerShow(this);

		navigateType = "to_puzzle";
	}

	public void toShop()
	{
		Time.timeScale = 1f;

		restartLayerShow(this);
		
		navigateType = "to_shop";
	}

	void correctUI()
	{
		Transform mainCam = tk2dCamera.Instance.transform;
		
		Transform uiNode = transform.FindChild("gameplay_ui_container");

		Transform anchorBottomRight = mainCam.FindChild("Anchor (LowerRight)");
		
		// Each group moves to its anchor's x and y while keeping its own z.
		uiNode.FindChild("bottom_right_buttons").position = new Vector3(anchorBottomRight.position.x, anchorBottomRight.position.y, uiNode.FindChild("bottom_right_buttons").position.z);

		Transform anchorUpperRight = mainCam.FindChild("Anchor (UpperRight)");
		
		uiNode.FindChild("top_right_buttons").position = new Vector3(anchorUpperRight.position.x, anchorUpperRight.position.y, uiNode.FindChild("top_right_buttons").position.z);

		Transform anchorUpperLeft = mainCam.FindChild("Anchor (UpperLeft)");
		
		uiNode.FindChild("level_stars").position = new Vector3(anchorUpperLeft.position.x, anchorUpperLeft.position.y, uiNode.FindChild("level_stars").position.z);

		Transform anchorCenter = mainCam.FindChild("Anchor (MiddleCenter)");
		
		transform.FindChild("level_complete_panel").position = new Vector3(anchorCenter.position.x, anchorCenter.position.y, transform.FindChild("level_complete_panel").position.z);

		// The pause UI takes the complete panel's centered position.
		transform.FindChild("level_pause_ui").position = transform.FindChild("level_complete_panel").position;
	}

	void restartLayerShow(object sender_in)
	{
		SoundsManager.getI().callAction( "allsounds_pause" );

		restartLayerPanel.show();
		// Subscribing after show() is enough, since neither form of the layer raises onShowed_evnt
		// before its delay.
		restartLayerPanel.onShowed_evnt += restartLayerShowed;
		SoundsManager.getI().callAction( "allsounds_pause" );
	}

	void restartLayerShowed(RestartLayer layer)
	{
		restartLayerPanel.onShowed_evnt -= restartLayerShowed;
		
		SoundsManager.getI().callAction( "allsounds_pause" );

		AchievementsManager.instance.UpdateSave();

		// A restart raises the restart count; any other route resets it to 0.
		if(navigateType == "restart")
		{
			SavesManager.getI._numRestart ++;
		}else{
			SavesManager.getI._numRestart = 0;
		}
		
		switch(navigateType)
		{
			case "restart":
			{
				NotificationCenter.getI.postNotification("reload_level", this);

				break;
			}
			case "levels_menu":
			{
				NotificationCenter.getI.postNotification("to_levels_menu", this);
				
				break;
			}
			case "next_level":
			{
				NotificationCenter.getI.postNotification("to_next_level", this);
				
				break;
			}
			case "to_puzzle":
			{
				Object puzzlePrefab = Resources.Load("prefabs/UI/Puzzle");

				GameObject puzzle = Instantiate(puzzlePrefab) as GameObject;

				// The puzzle sits 5 units further along z than the layer, which then fades away.
				puzzle.transform.position = layer.transform.position + new Vector3(0f, 0f, 5f);

				puzzle.GetComponent<UI_Puzzle>().onClose_evnt += onPuzzleClosed;

				layer.hide();

				break;
			}
			case "to_shop":
			{
				GlobalScenesManager.instance.toShopMenu(this);
				
				break;
			}
		}

		Debug.Log(SavesManager.getI.numRestart);
	}

	void onPuzzleClosed(UI_Puzzle puzzle_in)
	{
		puzzle_in.onClose_evnt -= onPuzzleClosed;
		// After the puzzle closes, the next showing of the layer defaults to a restart.
		navigateType = "restart";

		if(onPuzzleClosed_evnt != null)
		{
			onPuzzleClosed_evnt(this);
		}
	}

	void restartLayerOut()
	{
		restartLayerPanel.hide();
	}

	void OnDestroy()
	{
		// Removing the callbacks keeps the notification center from calling this destroyed object.
		NotificationCenter.getI.removeCallback("reload_level_request", restartLayerShow);
		NotificationCenter.getI.removeCallback("to_levels_menu_request", toLevelsMenu);
		NotificationCenter.getI.removeCallback("to_next_level_request", toNextLevel);
	}
}
