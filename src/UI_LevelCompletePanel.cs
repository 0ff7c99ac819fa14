/*
 * Runs the level-complete panel as a chain of Spine animation End callbacks. Start plays the
 * background's appear animation, and backShowed then loops Bob, reveals the stars, records
 * achievements and analytics. One second later checkSkins either presents a newly unlocked skin or
 * goes straight to the puzzle step. checkPuzzle plays the fragment's appear animation when one was
 * collected, and its End event (or a direct call when none was collected) ends in showAllButtons,
 * which enables the menu buttons. The background, skin, bubble and Bob handlers remove themselves
 * on entry, so later animations on the same SkeletonAnimation do not fire them again.
 */
using UnityEngine;

public class UI_LevelCompletePanel : MonoBehaviour
{
	public SkeletonAnimation backAnim;

	public SkeletonAnimation bob;
	public SkeletonAnimation puzzle;
	public SkeletonAnimation skin;
	/// <summary>
	/// Name returned by SkinsManager for a skin unlocked by this level, or empty when there is
	/// none. It is also handed to UI_Shop.add when the shop opens.
	/// </summary>
	string newSkinName;
	public SkeletonAnimation shopBubble;

	/// <summary>
	/// Filled in showStars by looking up the child objects star_1 to star_3.
	/// </summary>
	SkeletonAnimation[] stars = new SkeletonAnimation[3];
	int numOfStars;

	int animateStarsCounter = 0;
	private tk2dUIItem twitterButton;
	private tk2dUIItem facebookButton;

	public tk2dUIItem levelsMenuButton;
	public tk2dUIItem nextLevelButton;
	public tk2dUIItem replayButton;
	public tk2dUIItem shopButton;
	public tk2dUIItem puzzleButton;
	public tk2dUIItem puzzleHideButton;

	public GameObject newMenuButtons;
	public GameObject puzzleWindow;

	void Start()
	{
		SoundsManager.getI().callAction("win_screen");

		bob.AnimationName = "bob_for_PLC_appears";
		checkCurrentSkin();
		// Random.Range with int bounds excludes the upper bound, so one of Bob_LevelComplete1 to
		// Bob_LevelComplete3 plays.
		SoundsManager.getI().callAction("Bob_LevelComplete" + Random.Range(1, 4));

		backAnim.AnimationName = "appears";
		// Everything after the intro waits until the background's appear animation ends.
		backAnim.state.End += backShowed;

		shopButton.OnUp += onShopButtonClicked;
		puzzleButton.OnUp += onPuzzleButtonClicked;
		puzzleHideButton.OnUp += onPuzzleHideButtonClicked;
	}

	void checkCurrentSkin()
	{
		string currentSkin = SavesManager.getI.getCurrentSkin();

		if (currentSkin == "default")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (currentSkin == "easy")
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + currentSkin;
		}

		bob.Reset();
	}

	void backShowed(Spine.AnimationState state, int trackIndex)
	{
		backAnim.state.End -= backShowed;

		System.Random r = new System.Random();
		bob.loop = true;
		// System.Random.Next(1, 4) picks 1 to 3, choosing one of three looping Bob animations.
		bob.AnimationName = "bob_for_PLC_" + r.Next(1, 4);

		showStars();
		checkAchievement();
		checkAnalitics();

		// The skin check starts one second after the star reveal begins.
		Invoke("checkSkins", 1);
	}

	void showStars()
	{
		numOfStars = LevelParams.getInstance().getNumOfStars();

		for (int i = 0; i < 3; i++)
		{
			stars[i] = transform.FindChild("star_" + (i + 1)).GetComponent<SkeletonAnimation>();
			stars[i].gameObject.SetActive(false);
		}

		// With zero stars no star animation runs, so the menu buttons are shown at once.
		if (numOfStars != 0)
		{
			animateStar();
		}
		else
		{
			newMenuButtons.gameObject.SetActive(true);
		}
	}

	void animateStar()
	{
		stars[animateStarsCounter].gameObject.SetActive(true);
		animateStarsCounter++;

		// The counter is incremented before the sound, so the sounds play as Star1_Take,
		// Star2_Take, Star3_Take.
		SoundsManager.getI().callAction("Star" + animateStarsCounter + "_Take");
		if (animateStarsCounter < numOfStars) 
			Invoke("animateStar", 0.5f);
	}

	void checkSkins()
	{
		newSkinName = SkinsManager.getI.checkIfUnlockedSkin(Game.getI.currentChapter, Game.getI.currentLevel);

		// An empty name means nothing was unlocked, and the chain skips directly to the puzzle
		// step.
		if (newSkinName != string.Empty)
		{
			skin.gameObject.SetActive(true);

			if (newSkinName == "default")
			{
				skin.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
				skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			}
			else if (newSkinName == "easy")
			{
				skin.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
				skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
			}
			else
			{
				skin.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + newSkinName;
				skin.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + newSkinName;
			}

			skin.Reset();

			skin.loop = false;
			skin.AnimationName = "doll_for_PLC_appearance";
			// When the appearance animation ends, skinShowed switches the doll to its looping
			// animation and continues the chain.
			skin.state.End += skinShowed;

			SoundsManager.getI().callAction("win_screen_costume");
		}
		else
		{
			checkPuzzle();
		}
	}

	void skinShowed(Spine.AnimationState state, int trackIndex)
	{
		skin.state.End -= skinShowed;

		skin.loop = true;
		skin.AnimationName = "doll_for_PLC";

		bob.loop = false;
		bob.AnimationName = "bob_enjoys_receiving_gifts";
		bob.state.End += bobAfterGotGift;

		// The shop button is enabled only after the bubble animation ends, in showedShopBubble.
		shopBubble.gameObject.SetActive(true);
		shopBubble.state.End += showedShopBubble;

		// The puzzle step starts right away, alongside Bob's gift animation and the bubble.
		checkPuzzle();
	}

	void showedShopBubble(Spine.AnimationState state, int trackIndex)
	{
		shopBubble.state.End -= showedShopBubble;
		shopButton.gameObject.SetActive(true);
	}

	void bobAfterGotGift(Spine.AnimationState state, int trackIndex)
	{
		bob.state.End -= bobAfterGotGift;

		bob.loop = true;
		bob.AnimationName = "bob_for_after_taking_gift";

		bob.Reset();
	}

	void checkPuzzle()
	{
		bool isTaked = LevelParams.getInstance().getIsPuzzleCollected();

		if (isTaked) // если фрагмент есть - фрагмента выпадает
		{
			SoundsManager.getI().callAction("win_screen_puzzle");

			puzzle.gameObject.SetActive(true);

			Debug.Log("room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle);

			// The fragment is picked as a Spine skin named by chapter and fragment number: chapter
			// 1, fragment 3 gives room1_3. Reset applies initialSkinName and the animation.
			puzzle.initialSkinName = "room" + Game.getI.currentChapter + "_" + LevelParams.getInstance().numOfPuzzle;
			puzzle.AnimationName = "appears";
			puzzle.Reset();

			puzzle.gameObject.SetActive(isTaked);
			// The buttons appear once the fragment's appear animation ends.
			puzzle.state.End += showAllButtons;
		}
		else
		{
			// Called directly with no animation state; showAllButtons does not read its arguments.
			showAllButtons(null, 0);
		}
	}

	void showAllButtons(Spine.AnimationState state, int trackIndex)
    {
		// The puzzle's child button is activated even when no fragment was collected. Its inactive
		// parent keeps it hidden in that case.
		puzzle.transform.FindChild("button").gameObject.SetActive(true);
		newMenuButtons.gameObject.SetActive(true);
		levelsMenuButton.gameObject.SetActive(true);
		nextLevelButton.gameObject.SetActive(true);
		replayButton.gameObject.SetActive(true);
	}

	void allButtonsShowed(Spine.AnimationState state, int trackIndex)
	{
		backAnim.state.End -= allButtonsShowed;
		twitterButton.gameObject.SetActive(true);
		facebookButton.gameObject.SetActive(true);

		levelsMenuButton.gameObject.SetActive(true);
		nextLevelButton.gameObject.SetActive(true);
		replayButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// buttonsOff and buttonsOn hide the menu buttons and the puzzle button while the puzzle window
	/// is open, and restore them when it is hidden.
	/// </summary>
	void buttonsOff()
	{
		newMenuButtons.transform.FindChild("buttons").gameObject.SetActive(false);
		puzzleButton.gameObject.SetActive(false);
	}

	void buttonsOn()
	{
		newMenuButtons.transform.FindChild("buttons").gameObject.SetActive(true);
		puzzleButton.gameObject.SetActive(true);
	}

	void onTwitterClick()
	{
		Debug.Log ("onTwitterClick");
		UnityAnalyticsIntegration.CustomStringEvent("Twitter_Button", "Scene", "LevelComplete");

		Application.OpenURL(
			"http://www.studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Twitter.php?utm_source=app_store&utm_medium=snail_bob_2_ios&utm_term=twitter_button&utm_content=level_complete&utm_campaign=snail_bob_2_1_0_0");
	}

	void onFacebookClick()
	{
		UnityAnalyticsIntegration.CustomStringEvent("Facebook_Button", "Scene", "LevelComplete");

		Application.OpenURL(
			"http://www.studio.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Facebook.php?utm_source=app_store&utm_medium=snail_bob_2_ios&utm_term=facebook_button&utm_content=level_complete&utm_campaign=snail_bob_2_1_0_0");
	}

	void onShopButtonClicked()
	{
		// The shop is parented under the shop_container child and given newSkinName. When it
		// closes, onShopClosed reapplies the saved skin to Bob, since it may have changed in the
		// shop.
		UI_Shop.add(true, false, transform.FindChild("shop_container"), newSkinName).toClose_evnt += onShopClosed;
	}

	void onShopClosed(UI_Shop shop_in)
	{
		shop_in.toClose_evnt -= onShopClosed;
		checkCurrentSkin();
	}

	void onPuzzleButtonClicked()
	{
		puzzleWindow.gameObject.SetActive(true);
		buttonsOff();
	}

	void onPuzzleHideButtonClicked()
	{
		buttonsOn();
		puzzleWindow.gameObject.SetActive(false);
	}

	void onPuzzleClosed(UI_Level levelUI)
	{
		levelUI.onPuzzleClosed_evnt -= onPuzzleClosed;
		checkCurrentSkin();
	}

	void checkAchievement()
	{
		AchievementsManager.instance.checkLevelAchievements();
        AchievementsManager.instance.checkStarsAchievements();
        AchievementsManager.instance.checkPuzzleAchievements();
		AchievementsManager.instance.UpdateSave();
	}

	void checkAnalitics()
	{
		System.Collections.Generic.Dictionary<string, object> customData = new System.Collections.Generic.Dictionary<string, object>();
		// Levels below 10 are zero-padded: level 7 in chapter 2 gives Level_07_2.
		customData.Add("LevelName", "Level_" + getPaddedLevelNum() + "_" + Game.getI.currentChapter);
		customData.Add("StarsCompleted", "Stars_" + LevelParams.getInstance().getNumOfStars());
		// Sends "NA" for levels without a puzzle, and otherwise the bool's ToString result, "True"
		// or "False".
		customData.Add("PuzzleCollected", LevelParams.getInstance().isLevelWithPuzzle ? LevelParams.getInstance().getIsPuzzleCollected().ToString() : "NA");

		customData.Add("TotalStars", SavesManager.getI.getNumOfCollectedStars());
		customData.Add("Outfit", Game.getI.currentSkin);

		UnityAnalyticsIntegration.CustomEvent("LevelComplete", customData);
	}

	string getPaddedLevelNum()
	{
		int levelIndex = Game.getI.currentLevel;

		if (levelIndex < 10)
			return "0" + levelIndex;
		else
			return "" + levelIndex;
	}
}
