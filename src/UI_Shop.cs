/*
 * Opens the skin wardrobe: add either instantiates the shop prefab or reuses the one already
 * present, then show rebuilds the skin tiles from the saved skins config and puts the current skin
 * on the bob preview. Tiles are laid out in pages of six (three columns by two rows) inside
 * skinsContainer. The buttons, swipes and page pointer all change currentSkinPage and run the move
 * coroutine, which slides the container to x = -5.6 × page. Choosing an unlocked skin saves it,
 * rebuilds the tiles and swaps the preview behind a curtain close-and-open animation, while a
 * locked one opens aboutSkin. hide raises toClose_evnt and clears the tiles half a second later
 * unless show runs first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.Collections.Generic;

public class UI_Shop : MonoBehaviour
{
	//---- ANIATION ------//
	[HideInInspector]
	public bool isEnabled = true;
	public tk2dUIItem closeButton;
	public tk2dUIItem rightBtn;
	public tk2dUIItem leftBtn;

	public tk2dTextMesh starsTxt;
	public SkeletonAnimation bob;
	public SkeletonAnimation curtain;

	public GameObject skinsContainer;
	public GameObject pagePoints;
	public UI_ChooseRooms_Pointer pointer;

	public tk2dUIItem swipeCollider;

	public UI_About_Skin aboutSkin;

	public bool haveOwnScene;
	private RestartLayer restartLayer; 

	private bool isNeedAnimation = true;

	// A shop closed without animation is inactive, where GameObject.Find cannot see it.
	private static UI_Shop hiddenShop;

	//---- PUBLIC ------//
	public event Action<UI_Shop> toClose_evnt;

	/// <summary>
	/// The animation and tutorial flags are written before show so show uses this call's choices. A
	/// reused shop has isEnabled set back to true, because hide clears it and show returns at once
	/// while it is false. toContainer is only applied in the animated branch, and newSkinName picks
	/// the page the view opens on.
	/// </summary>
	public static UI_Shop add(bool withAnimation = true, bool isTutorialMode_in = false, Transform toContainer = null, string newSkinName = "", string teaser_name_in = "")
	{
		UI_Shop shop;
		// Reuses an existing shop found by the name "Shop" (or the hidden one), so the rename below
		// is what makes a second call reuse the instance instead of spawning another.
		if(GameObject.Find("Shop") == null && hiddenShop == null){

			//GameObject
			GameObject link = Resources.Load ("prefabs/UI/Shop") as GameObject;
			GameObject shopObj = Instantiate (link) as GameObject;

			//Configure
			if(withAnimation){
				var container = new GameObject("Shop Container");
				shopObj.transform.parent = container.transform;
				if(GameObject.Find("level_template")!=null){
					container.transform.position = new Vector3 (4.8f, 3.2f);
				}
				//if toContainer
				if(toContainer != null){
					container.transform.parent = toContainer;
				}
				// Scenes whose name contains "Level" put the container at (4.8, 3.2), others at
				// the origin, both with z = camera z + 70.
				container.transform.position = Application.loadedLevelName.Contains("Level") ? new Vector3 (4.8f, 3.2f, tk2dCamera.Instance.transform.position.z+70) : new Vector3 (0, 0, tk2dCamera.Instance.transform.position.z+70);
			}else{
				// Without animation the Animator is turned off and the shop is placed at the
				// camera's x and y, 70 units further along z.
				shopObj.GetComponent<Animator>().enabled = false;
				shopObj.transform.position = new Vector3 (tk2dCamera.Instance.transform.position.x, tk2dCamera.Instance.transform.position.y, tk2dCamera.Instance.transform.position.z+70);
			}
			shopObj.name = "Shop";

			shop = shopObj.GetComponent<UI_Shop> ();
		}else{
			shop = hiddenShop != null ? hiddenShop : (GameObject.Find ("Shop")).GetComponent<UI_Shop> ();
			shop.isEnabled = true;
		}
		shop.isNeedAnimation = withAnimation;
		shop.isTutorialMode = isTutorialMode_in;
		shop.show (newSkinName);
		return shop;
	}

	void Start()
	{
		SoundsManager.getI ().callAction ("allsounds_unpause");
		//---- EVENTS ------//
		aboutSkin.onClose_evnt +=onLockedSkinInfoClosed; 

		// In tutorial mode the close button is not wired; the shop closes itself through the
		// delayed hide in onSkinSelected once "easy" is picked.
		if (!isTutorialMode)
		{
			closeButton.OnUp += hide;
		}

		setScrollButtonsActive (true);
		swipeCollider.OnDown += onSwipeColliderDown;
		swipeCollider.OnUp += onSwipeColliderUp;

		if(isTutorialMode){
			// The tutorial overlay is built half a second after Start, as a child of this shop.
			Invoke ("configForTutorialMode", 0.5f);
		}

		// A shop living in its own scene shows itself without animation and creates the
		// RestartLayer that hide later uses to leave the scene.
		if(haveOwnScene){
			isNeedAnimation = false;
			restartLayer = RestartLayer.add (true, false);
			show (string.Empty);
		}
	}

	void configForTutorialMode(){
		//GameObject
		GameObject link = Resources.Load ("prefabs/UI/Shop Tutorial") as GameObject;
		var tutorialObj = Instantiate (link) as GameObject;
		tutorialObj.name = "Shop Tutorial";
		tutorialObj.transform.parent = this.transform;
		tutorialObj.transform.localPosition = new Vector3 (0, 0, -10);
		tutorialObj.transform.FindChild ("bubble_container").FindChild ("bubble").GetComponent<LevelBubbleHint>().forcedAnimate();
		tutorialObj.transform.FindChild ("hint_select_skin").GetComponent<LevelHint>().forcedAnimate();
	}

	//---- SHOW / HIDE ------//
	public void show(string onSkinName = "")
	{
		if(!isEnabled) return;
		// Cancels a clear still pending from a recent hide, which would otherwise wipe the tiles
		// built below.
		CancelInvoke ("clearSkinsContainer");
		SoundsManager.getI ().callAction ("wardrobe_enter");
		if (isNeedAnimation)
			GetComponent<Animator> ().SetTrigger ("show");
		else
		{
			this.transform.localPosition = Vector3.zero;
			gameObject.SetActive (true);
		}
		// skinsConfig must be loaded first, because resetSkinsInContainer builds the tiles from
		// it.
		loadConfig();
		resetSkinsInContainer(onSkinName);

		setCurrentSkin();
		curtain.loop = true;
		curtain.AnimationName = "open";

		starsTxt.text = SavesManager.getI.getNumOfCollectedStars() + "/" + SavesManager.getI.getNumOfTotalStars();
		starsTxt.Commit();

		//prepare to swipe;
		leftBorder = 0 ;
		// These are the drag limits for followFinger: page 0 sits at x 0 and the last page 5.6
		// further left per page, e.g. numOfSkinPages 3 gives rightBorder -16.8.
		rightBorder = leftBorder-numOfSkinPages * 5.6f;
		// Snaps straight to the page chosen by resetSkinsInContainer, with no slide.
		skinsContainer.transform.localPosition = new Vector3 (getSkinsContainerXForPage (currentSkinPage), 0, -0.1f);
	}

	void hide()
	{
		if(!isEnabled) return;
		// While isEnabled is false, further hide and show calls do nothing until add sets it
		// again.
		isEnabled = false;

		if (isNeedAnimation)
			GetComponent<Animator> ().SetTrigger ("hide");
		else
		{
			gameObject.SetActive (false);
			hiddenShop = this;
		}

		if (toClose_evnt != null)
			toClose_evnt (this);

		// Tiles are removed half a second later rather than at once; a show before then cancels
		// this.
		Invoke ("clearSkinsContainer", 0.5f);

		if (haveOwnScene)
		{
			// Reactivates the object the no-animation branch just deactivated and shows the
			// restart layer; once it has shown, goToPreviousScene reloads the current level.
			gameObject.SetActive (true);
			restartLayer.show ();
			restartLayer.onShowed_evnt += goToPreviousScene;
		}
	}
	void goToPreviousScene(RestartLayer layer)
	{
		GlobalScenesManager.instance.loadLevelWithName (GlobalScenesManager.instance.currentLevel);
	}
		
	private void loadConfig()
	{
		skinsConfig = SavesManager.getI.getSkinsConfig();
	}

	//---- SKIN ------//
	private void resetSkinsInContainer(string onSkinName = "")
	{
		clearSkinsContainer();

		if (skinPrefab == null)
		{
			skinPrefab = Resources.Load("prefabs/UI/Shop Skin");
		}
			
		XmlNodeList children = skinsConfig.ChildNodes;

		// numOfSkinPages is the index of the last page, not a count: 30 config nodes give 30/6 - 2
		// = 3, so pages 0–3, and the pointer gets numOfSkinPages + 1 dots. It is taken from the
		// raw node count, before chapter-4 nodes are skipped; tutorial mode fixes it at 1.
		numOfSkinPages = (isTutorialMode) ? 1 : (children.Count/6)-2;

		int unlockedSkinsCount = 0;

		// сортируем по двум группам
		ArrayList data = new ArrayList();
		// Unlocked nodes are inserted at the end of the unlocked block and locked ones appended,
		// so available skins come first, each group keeping config order; nodes with need_chapter
		// 4 are left out.
		for(int i = 0; i < children.Count; i++)
		{
			var node = children[i];
			
			if (node.Attributes["need_chapter"].Value == "4")
				continue;
			
			if (Convert.ToBoolean(node.Attributes["is_available"].Value))
			{
				data.Insert(unlockedSkinsCount, node);
				unlockedSkinsCount++;
			}
			else
				data.Add(node);
		}

		// lineColumn is the page, itemCol the column (0–2) and itemRow the row (0–1). After three
		// columns the row flips, and after the second row the page advances.
		int lineColumn = 0;
		int itemCol = 0;
		int itemRow = 0;

		// заполняем страницы
		for (int i = 0; i < data.Count; i++)
		{
			// Tutorial shows only the first page of six tiles.
			if (isTutorialMode && i >= 6)
			{
				break;
			}

			var skinData = data[i] as XmlNode;

			if (skinData.Attributes["need_chapter"].Value == "4")
				continue;

			GameObject skin = Instantiate (skinPrefab) as GameObject;
			skin.transform.parent = skinsContainer.transform;
			skin.name = skinData.Attributes ["name"].Value;
			// A page is 1.862 × 3 = 5.586 wide. For example, tile 7 is page 1, row 0, column 1, so
			// x = 1 + 5.586 + 1.85 = 8.436 and y = -1.14.
			skin.transform.localPosition = new Vector3 (1 + lineColumn * 1.862f * 3 + 1.85f * itemCol, -1.14f - itemRow * 2.48f, 0);

			UI_ShopSkin _skin = skin.GetComponent<UI_ShopSkin> ();

			bool isCurrentSkin = skinsConfig.Attributes ["current_skin"].Value == skin.name;
			// In tutorial only the first two tiles can be chosen; the rest are shown locked
			// whatever the save says.
			if (isTutorialMode && i > 1)
				_skin.configurate (isCurrentSkin, true, skinData);
			else
				_skin.configurate (isCurrentSkin, !Convert.ToBoolean(skinData.Attributes["is_available"].Value), skinData);

			//set current skin page
			if(isCurrentSkin && onSkinName == string.Empty) currentSkinPage = i / 6;

			//add events
			_skin.onChoosed_evnt += onSkinSelected;

			itemCol++;
			if (itemCol == 3)
			{
				itemCol = 0;
				if (itemRow == 0)
					itemRow = 1;
				else
				{
					++lineColumn;
					itemRow = 0;
				}
			}

			// A skin name passed from add overrides the page, so the view opens on the page
			// holding that skin instead of the current skin's page.
			if(onSkinName != string.Empty && onSkinName == skinData.Attributes["name"].Value)
			{
				currentSkinPage = i / 6;
			}
		}

		// Both the button states and the collider choice read the currentSkinPage set in this
		// loop.
		resetScrollButtons ();
		checkCursorCollidersForCurrentPage ();
	}
	void checkCursorCollidersForCurrentPage(){
		for(int i = 0; i < skinsContainer.transform.childCount; i++){
			// Only the six tiles on the visible page take clicks. This relies on child order
			// matching data order, which holds because clearSkinsContainer removes old tiles
			// immediately.
			skinsContainer.transform.GetChild (i).GetComponent<BoxCollider> ().enabled = (i / 6 == currentSkinPage);
		}
	}

	private void clearSkinsContainer()
	{
		// Runs backward with DestroyImmediate so childCount drops at once and a rebuild in the
		// same frame sees only the new tiles.
		for (int i = skinsContainer.transform.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(skinsContainer.transform.GetChild(i).gameObject);
		}
	}
		
	private void setCurrentSkin()
	{
		string skinName = SavesManager.getI.getCurrentSkin();
		// Attachment names are set on the skeleton data and bob.Reset reapplies them. "default"
		// has no head and uses the easy cover, "easy" uses head_easy_1, and any other name maps to
		// head_<name> and cover_<name>.
		if(skinName == "default")
		{
			bob.skeleton.Data.FindSlot ("head").AttachmentName = string.Empty;
			bob.skeleton.Data.FindSlot ("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";


		}else if(skinName == "easy")
		{
			bob.skeleton.Data.FindSlot ("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot ("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";

		}
		else
		{
			bob.skeleton.Data.FindSlot ("head").AttachmentName = "parts/bob/skin/head/head_" + skinName;
			bob.skeleton.Data.FindSlot ("cover").AttachmentName = "parts/bob/skin/cover/cover_" + skinName;
		}
		bob.Reset ();
	}

	private void onSkinSelected(UI_ShopSkin selectedSkin)
	{
		// A locked tile only opens its unlock info; nothing is saved.
		if (selectedSkin.isLocked)
		{
			showLockedSkinInfo(selectedSkin);
			return;
		}

		// Choosing "easy" in tutorial hides the select hint and closes the shop after 1.3 s.
		if (selectedSkin.name == "easy" && isTutorialMode)
		{
			GameObject.Find ("Shop Tutorial").transform.FindChild ("hint_select_skin").GetComponent<LevelHint> ().hide (this);
			Invoke ("hide", 1.3f);
		}
		
		SoundsManager.getI ().callAction ("change_clothes");

		SavesManager.getI.setCurrentSkin(selectedSkin.name);
		loadConfig();
		// The rebuild moves the selected highlight and, with no name passed, returns to the
		// current skin's page.
		resetSkinsInContainer();
		curtain.loop = false;
		curtain.AnimationName = "closed";
		// The preview only changes once the close animation completes. curtainClosed applies the
		// skin and plays "opens", then curtainOpened goes back to the looping "open"; each handler
		// removes itself, so both fire once per selection.
		curtain.state.Complete += curtainClosed;
	}

	private void showLockedSkinInfo(UI_ShopSkin selectedSkin)
	{
		// получаем инфу о том как открыть скин
		var skinData = selectedSkin.data;

		var typeUnlock = skinData.Attributes ["need_type"].Value;

		aboutSkin.gameObject.SetActive (true);

		SoundsManager.getI ().callAction ("item_locked");

		// Level unlocks pass a custom description and no count, other types pass the item count
		// and no description, and both pass the chapter.
		if (typeUnlock == "level")
		{			
			var customDescription = skinData.Attributes ["custom_description_pref"].Value;
			var chapterNum = skinData.Attributes ["need_chapter"].Value;

			aboutSkin.configurate (typeUnlock, string.Empty, customDescription, chapterNum);
		}
		else
		{
			var numForUnlock = skinData.Attributes ["num_items_for_unlock"].Value;
			var chapterNum = skinData.Attributes ["need_chapter"].Value;

			aboutSkin.configurate (typeUnlock, numForUnlock, string.Empty, chapterNum);
		}
	}

	void onLockedSkinInfoClosed(UI_About_Skin aboutSkin)
	{
		// this.aboutSkin is needed because the parameter has the same name as the field.
		this.aboutSkin.gameObject.SetActive (false);
	}

	private void curtainClosed(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		setCurrentSkin();
		curtain.loop = false;
		curtain.AnimationName = "opens";
		curtain.state.Complete -= curtainClosed;
		curtain.state.Complete += curtainOpened;
	}

	private void curtainOpened(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		curtain.state.Complete -= curtainOpened;
		curtain.loop = true;
		curtain.AnimationName = "open";
	}

	void resetScrollButtons(){
		rightBtn.GetComponent<BoxCollider> ().enabled = true;
		rightBtn.GetComponent<tk2dSprite> ().SetSprite ("btn_back_up");
		rightBtn.GetComponent<UI_Button> ().isEnabled = true;

		leftBtn.GetComponent<BoxCollider> ().enabled = true;
		leftBtn.GetComponent<tk2dSprite> ().SetSprite ("btn_back_up");
		leftBtn.GetComponent<UI_Button> ().isEnabled = true;

		// Both buttons are first enabled, then the end ones are greyed out: left on page 0, right
		// on the last page index, and both in tutorial.
		if (currentSkinPage == 0 || isTutorialMode) 
		{
			leftBtn.GetComponent<UI_Button> ().isEnabled = false;
			leftBtn.GetComponent<BoxCollider> ().enabled = false;
			leftBtn.GetComponent<tk2dSprite> ().SetSprite ("btn_back_end");
		}

		if (currentSkinPage == numOfSkinPages  || isTutorialMode) 
		{
			rightBtn.GetComponent<UI_Button> ().isEnabled = false;
			rightBtn.GetComponent<BoxCollider> ().enabled = false;
			rightBtn.GetComponent<tk2dSprite> ().SetSprite ("btn_back_end");
		}

		// The pointer is configured once with one dot per page, then only told the current page.
		if(!pointer.isReady) pointer.configurate (numOfSkinPages+1, true);
		pointer.changeSkinsPage (currentSkinPage);
	}

	public void ListShop(int num)
	{
		// turnValue is the number of pages to go back: positive moves left and negative moves
		// right. For example, from page 3 to num 1 it is 2, and move leaves currentSkinPage at 1.
		StopCoroutine ("move");

		int turnValue = 0;
		int currentPages = currentSkinPage;
		if (num == currentPages) 
		{
			return;
		} else if (num < currentPages) 
		{
			turnValue = currentPages - num;
			if (turnValue <= 0)
				turnValue = 0;
		} 
		else if (num > currentPages) 
		{
			turnValue = (currentPages - num);
			if (turnValue > 4)
				turnValue = 4;
		}

		Debug.Log (turnValue);

		// StartCoroutine runs move up to its first yield straight away, so currentSkinPage is
		// already updated when the colliders and buttons are refreshed below.
		StartCoroutine ("move", turnValue);

		checkCursorCollidersForCurrentPage ();
		resetScrollButtons();
	}



	//---- SCROLLING ------//

	float getSkinsContainerXForPage(int pageNum)
	{
		// The container x for a page, matching the target move slides to; for example, page 2
		// gives -11.2.
		return -5.6f * pageNum;
	}

	

	void onButtonRightClick()
	{
		StopCoroutine ("move");

		// A turn of -1 means the next page. At the last page a turn of 0 still runs move, which
		// snaps the container back onto the page after a drag past the border.
		int turnValue = currentSkinPage == numOfSkinPages ? 0 : -1;
		StartCoroutine ("move", turnValue);

		checkCursorCollidersForCurrentPage ();
		resetScrollButtons();
	}
	void onButtonLeftClick()
	{
		StopCoroutine ("move");

		// A turn of 1 means the previous page; on page 0 a turn of 0 just re-snaps the container.
		int turnValue = currentSkinPage == 0 ? 0 : 1;
		StartCoroutine ("move", turnValue);

		checkCursorCollidersForCurrentPage ();
		resetScrollButtons();
	}
	IEnumerator move(object value)
	{
		// Subtracting the turn keeps the page and the target in step. The buttons are unsubscribed
		// for the slide and resubscribed when it lands, so button clicks are ignored meanwhile.
		currentSkinPage -= Convert.ToInt32 (value);

		setScrollButtonsActive (false);

		Vector3 targetPosition = new Vector3 (-currentSkinPage *5.6f,
			skinsContainer.transform.localPosition.y,
			skinsContainer.transform.localPosition.z);

		while (true)
		{
			// MoveTowards at 20 units a second, so a one-page step of 5.6 takes about 0.28 s. The
			// exact equality check ends the loop because MoveTowards returns the target itself
			// once within reach.
			skinsContainer.transform.localPosition = Vector3.MoveTowards (skinsContainer.transform.localPosition,
				targetPosition, Time.deltaTime * 20);
			if (skinsContainer.transform.localPosition == targetPosition)
				break;
			yield return new WaitForSeconds (Time.deltaTime);
		}

		setScrollButtonsActive (true);
	}

	void setScrollButtonsActive(bool isActive_in){
		if (isActive_in) {
			rightBtn.OnUp += onButtonRightClick;
			leftBtn.OnUp += onButtonLeftClick;
		} else{
			rightBtn.OnUp -= onButtonRightClick;
			leftBtn.OnUp -= onButtonLeftClick;
		}
	}
		
	void onSwipeColliderDown(){
		// Records the press x in world space and the container's world position, which
		// followFinger offsets while dragging.
		beginSwipePositionX = tk2dCamera.Instance.camera.ScreenToWorldPoint (Input.mousePosition).x;
		swipeIsDown = true;
		skinsContainerPosBeforTouch = skinsContainer.transform.position;
	}
	void onSwipeColliderUp(){
		swipeIsDown = false;

		var touchPos = tk2dCamera.Instance.camera.ScreenToWorldPoint (Input.mousePosition).x;

		var touchDif = touchPos - beginSwipePositionX;

		// Movement under 0.1 world units counts as a tap, and the first UI_ShopSkin hit by the ray
		// gets onMouseUp, as a click would.
		if (Math.Abs (touchDif) < 0.1f) {
			Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay (Input.mousePosition);
			RaycastHit[] hits;
			hits = Physics.RaycastAll (ray);
			foreach (RaycastHit hit in hits)
			{
				if (hit.collider.GetComponent<UI_ShopSkin> ())
				{
					hit.collider.GetComponent<UI_ShopSkin> ().onMouseUp ();
					break;
				}
			}
		}
		else 
		{
			if (isTutorialMode)
				return;
			
			// Dragging right (positive difference) goes to the previous page and dragging left to
			// the next; either way move snaps the container onto a page.
			if (touchDif > 0)
				onButtonLeftClick ();
			else
				onButtonRightClick();
		}
	}

	void Update(){
		if (swipeIsDown) {
			if (Math.Abs (tk2dCamera.Instance.camera.ScreenToWorldPoint (Input.mousePosition).x - beginSwipePositionX) > 0.1f) {
				isSwipeBegin = true;
			}
		}

		followFinger ();
	}

	void followFinger(){

		if(isTutorialMode)
			return;
		
		if (!swipeIsDown)
			return;

		var touchPos = tk2dCamera.Instance.camera.ScreenToWorldPoint (Input.mousePosition);

		if (!isSwipeBegin && Mathf.Abs (touchPos.x - beginSwipePositionX) > 0.11f) {
			isSwipeBegin = true;
		}

		if (isSwipeBegin) {
			skinsContainer.transform.position = skinsContainerPosBeforTouch + new Vector3 (touchPos.x - beginSwipePositionX, 0, 0);

			// Past leftBorder or rightBorder the container follows only a third of the finger's
			// travel; move puts it back on release.
			if (skinsContainer.transform.localPosition.x > leftBorder || 
				skinsContainer.transform.localPosition.x < rightBorder)
			{
				skinsContainer.transform.position = skinsContainerPosBeforTouch + new Vector3 (touchPos.x - beginSwipePositionX, 0, 0) / 3;

			}
		}

	}

	float leftBorder;
	float rightBorder;
	private float beginSwipePositionX;
	private Vector3 skinsContainerPosBeforTouch;

	bool swipeIsDown;
	bool isSwipeBegin;


	private XmlNode skinsConfig;

	private UnityEngine.Object skinPrefab;

	/// <summary>
	/// currentSkinPage is 0-based, running 0..numOfSkinPages; move, the buttons, the pointer and
	/// the collider check all read it.
	/// </summary>
	private int currentSkinPage;
	private int numOfSkinPages;

	public bool isTutorialMode;
}
