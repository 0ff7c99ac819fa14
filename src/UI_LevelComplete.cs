/*
 * Builds a level-complete screen once in Start. It reads the earned star count from LevelParams
 * and reveals that many star animations one by one. It then sets Bob's animation and skin
 * attachments and shows the collected puzzle fragment, unless that fragment was taken on an
 * earlier play. The stars array and animateStarsCounter are shared between Start and the
 * self-rescheduling animateStar, so Start hides all three stars before the first reveal.
 */
using UnityEngine;

public class UI_LevelComplete : MonoBehaviour
{
	SkeletonAnimation bob;
	SkeletonAnimation[] stars = new SkeletonAnimation[3];
	int numOfStars;
	GameObject puzzle;

	int animateStarsCounter = 0;
	private tk2dUIItem twitterButton;
	private tk2dUIItem facebookButton;

	void Start()
	{
		bob = transform.FindChild("ui_bob").GetComponent<SkeletonAnimation>();
		numOfStars = LevelParams.getInstance().getNumOfStars();
		puzzle = transform.FindChild("puzzle").gameObject;

		for (int i = 0; i < 3; i++)
		{
			stars[i] = transform.FindChild("star_" + (i + 1)).GetComponent<SkeletonAnimation>();
			stars[i].gameObject.SetActive(false);
		}

		if (numOfStars != 0)
			animateStar();
		
		bobAnimation();
		checkPuzzle();

		twitterButton = transform.FindChild("twitter_button").GetComponent<tk2dUIItem>();
		twitterButton.OnUp += onTwitterClick;

		facebookButton = transform.FindChild("facebook_button").GetComponent<tk2dUIItem>();
		facebookButton.OnUp += onFacebookClick;
	}

    /// <summary>
    /// Reveals the next hidden star and reschedules itself every half second until numOfStars are
    /// active. With 2 stars it shows star_1, shows star_2 after 0.5 s, then stops. Start calls it
    /// only for a nonzero count, since with zero it would still activate star_1.
    /// </summary>
    void animateStar()
    {
        stars[animateStarsCounter].gameObject.SetActive(true);
        animateStarsCounter++;
        if (animateStarsCounter < numOfStars) Invoke("animateStar", 0.5f);
    }

	void bobAnimation()
	{
		// The animation name is offset by one, so 0 stars plays bob_for_PLC_1 and 3 stars plays
		// bob_for_PLC_4.
		bob.AnimationName = "bob_for_PLC_" + (numOfStars + 1);
		// The attachment names are written into the skeleton data's slots, so bob.Reset is called
		// afterwards to rebuild the skeleton with the new head and cover. The default skin clears
		// the head attachment.
		if (Game.getI.currentSkin == "default")
        {
            bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
            bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
        else if (Game.getI.currentSkin == "easy")
        {
            bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
            bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
		else
		{
			bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}

		bob.Reset();
	}

	void checkPuzzle()
	{
		// A fragment already taken earlier stays hidden. Otherwise the puzzle shows only if this
		// run collected it, with the sprite picked by fragment number and chapter: fragment 2 in
		// chapter 1 gives fragment_2_r1.
		if (LevelParams.getInstance().isPuzzleWasTakedBefore)
		{
			puzzle.gameObject.SetActive(false);
			return;
		}

		bool isTaked = LevelParams.getInstance().getIsPuzzleCollected();
		puzzle.gameObject.SetActive(isTaked);

		if (isTaked)
			puzzle.transform.FindChild("puzzle_img").GetComponent<tk2dSprite>().SetSprite("fragment_" + LevelParams.getInstance().numOfPuzzle + "_r" + Game.getI.currentChapter);
	}

    void onTwitterClick()
    {
        Application.OpenURL("http://www.twitter.com/example_studio");
    }

    void onFacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }
}
