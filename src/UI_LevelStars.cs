/*
 * Tracks the stars and puzzle fragment found during a level in the top-left HUD. configurate picks
 * the back sprite and the puzzle icon by whether the level has a puzzle. Notification callbacks
 * advance the star animation and light the puzzle icon, and after the third star the all-stars
 * event is posted.
 */
using UnityEngine;

public class UI_LevelStars : LevelObject
{
    public const int EVENT_TO_SHOW_STAR = 0;
    /// <summary>
    /// Same value as EVENT_TO_SHOW_STAR, but it indexes sendEvents rather than ownEvents.
    /// </summary>
    public const int EVENT_ALL_STARS_COLLECTED = 0;

    SkeletonAnimation puzzle;
	SkeletonAnimation stars;

    int lastShowedStar;
    bool starShowingIsInProgress = false;
    [HideInInspector]
    public int numOfFoundedStars;

    public override void configurate()
    {
		base.configurate();
		
        stars = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        puzzle = transform.FindChild("puzzle").GetComponent<SkeletonAnimation>();

		puzzle.gameObject.SetActive(LevelParams.getInstance().isLevelWithPuzzle);

		string spriteName = LevelParams.getInstance().isLevelWithPuzzle ? "interface_top_left_star_&_puzzle" : "interface_top_left_only_star";
		transform.FindChild("back").GetComponent<tk2dSprite>().SetSprite (spriteName);

		// The HUD is hidden for chapter 0, levels 0 through 3.
		if (Game.getI.currentChapter == 0 && Game.getI.currentLevel < 4)
			gameObject.SetActive(false);
    }

    void checkLevelConfig()
    {

    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();
        NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW_STAR], showStar);
        NotificationCenter.getI.addCallback("puzzle_comes_to_ui", showPuzzle);
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();
        // Mirrors addEventsToNotificationCenter, removing the same two callbacks.
        NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW_STAR], showStar);
        NotificationCenter.getI.removeCallback("puzzle_comes_to_ui", showPuzzle);
    }

    void showStar(object sender_in)
    {
        numOfFoundedStars++;
		
		// Each star plays the frame for the running count: the second star found plays star_2.
		stars.AnimationName = "star_" + numOfFoundedStars;
		stars.Reset();

        if(numOfFoundedStars == 3)
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ALL_STARS_COLLECTED], this);
    }

	void showPuzzle(object sender_in)
	{
		puzzle.AnimationName = "puzzle_on";
		puzzle.Reset();
	}
}
