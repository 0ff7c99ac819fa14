/*
 * Shows one chapter card on the selection screen from its saves node in SavesManager:
 * availability, collected stars and puzzles, or the stars still needed. Start finds the child
 * meshes and derives chapterNum from the object name, then refresh picks coming-soon, unlocked or
 * locked visuals. A first-time unlock plays unlockAnim once and restores the card in its End
 * handler.
 */
using UnityEngine;
using System;
using System.Xml;

public class UI_ChooseRooms_Room : MonoBehaviour {

    public bool isAvailable = false;
    public bool isRoom = false;
    public bool ComingSoon = false;

    public int chapterNum;

    public SkeletonAnimation unlockAnim = null;

    //----------

    private tk2dTextMesh chapterNameTxt;
    private tk2dTextMesh starsTxt;
    private tk2dTextMesh puzzlesTxt;
    private tk2dSprite back;
    private GameObject lockedStars = null;

    private XmlNode roomSaves;

	[HideInInspector]
	public int needStarsToUnlock;

	void Start()
	{
        chapterNameTxt = transform.FindChild("name_txt").GetComponent<tk2dTextMesh>();
		starsTxt = transform.FindChild("stars_txt").GetComponent<tk2dTextMesh>();
        puzzlesTxt = transform.FindChild("puzzles_txt").GetComponent<tk2dTextMesh>();
        back = transform.FindChild("back").GetComponent<tk2dSprite>();
		lockedStars = transform.FindChild("stars_locked").gameObject;

        if (name.Contains("room"))
            isRoom = true;

        // Takes the sixth character, so "room_2" gives 2; a two-digit number would give only its
        // first digit, and names shorter than six characters throw.
        chapterNum = Convert.ToInt32(name.Substring(5, 1));

		refresh();
	}

    private void loadRoomSaves()
    {
        roomSaves = SavesManager.getI.getRoomSaves(chapterNum);

        isAvailable = Convert.ToBoolean(roomSaves.Attributes["is_available"].Value);
    }

	private void refresh()
	{
        loadRoomSaves();

        // Coming-soon cards skip the saves-based display; only chapter 4 gets its own sprite and
        // hidden texts.
        if (ComingSoon)
        {
            if (chapterNum == 4)
            {
                
                back.SetSprite("plashka_winter_story_coming_on");
                starsTxt.gameObject.SetActive(false);
                puzzlesTxt.gameObject.SetActive(false);
                lockedStars.SetActive(false);
            }

            return;
        }

		if (isAvailable)
		{
            // The flag is saved as "true" right away, so the unlock animation plays once per save;
            // the back and texts stay hidden until unlockAnimShowed.
            if (roomSaves.Attributes["unlock_anim_showed"].Value == "false")
            {
                SoundsManager.getI().callAction("chapter_unlock");

                transform.FindChild("back").gameObject.SetActive(false);
                roomSaves.Attributes["unlock_anim_showed"].Value = "true";
                SavesManager.getI.save();

                starsTxt.gameObject.SetActive(false);
                puzzlesTxt.gameObject.SetActive(false);
                unlockAnim.gameObject.SetActive(true);
                unlockAnim.state.End += unlockAnimShowed;
            }

            back.SetSprite("plashka_room_" + chapterNum);

            // Chapter 0 has 3 stars and no puzzle count; other chapters show stars out of 90 and
            // puzzles out of 12.
            if (chapterNum == 0)
            {
                starsTxt.text = roomCollectedStars() + "/" + 3;
            }
            else
            {
                starsTxt.text = roomCollectedStars() + "/" + 90;
                puzzlesTxt.text = roomCollectedPuzzles() + "/" + 12;
                puzzlesTxt.Commit();
            }
            starsTxt.Commit();

			lockedStars.SetActive(false);

		}
		else
		{
			// Read by UI_ChooseRooms when this locked card is clicked.
			needStarsToUnlock = Convert.ToInt32(roomSaves.Attributes["stars_to_unlock"].Value);

			lockedStars.GetComponent<tk2dTextMesh>().text = roomSaves.Attributes["stars_to_unlock"].Value;
			lockedStars.GetComponent<tk2dTextMesh>().Commit();

            starsTxt.gameObject.SetActive(false);
            puzzlesTxt.gameObject.SetActive(false);
            back.SetSprite("plashka_room_" + chapterNum + "_close");
		}
	}

    private void unlockAnimShowed(Spine.AnimationState state, int trackIndex)
    {
        transform.FindChild("back").gameObject.SetActive(true);
        unlockAnim.state.End -= unlockAnimShowed;
        unlockAnim.gameObject.SetActive(false);
        starsTxt.gameObject.SetActive(true);
        puzzlesTxt.gameObject.SetActive(true);
    }

    public int roomCollectedStars()
    {
        // Reloads the saves itself because UI_ChooseRooms calls it directly, not only through
        // refresh.
        loadRoomSaves();

        int collectedStars = 0;

        for (int i = 0; i < roomSaves.ChildNodes.Count; i++)
        {
            // Sums the stars attribute of every child; values 3, 2 and 0 give 5.
            collectedStars += Convert.ToInt32(roomSaves.ChildNodes[i].Attributes["stars"].Value);
        }

        return collectedStars;
    }

    private int roomCollectedPuzzles()
    {
        // Uses roomSaves from the last load; "true" and "new" both count, so 12 children with 5
        // "true" and 2 "new" give 7.
        int collected = 0;

        for (int i = 0; i < roomSaves.ChildNodes.Count; i++)
        {
            collected += (roomSaves.ChildNodes[i].Attributes["puzzle_taked"].Value == "true" || roomSaves.ChildNodes[i].Attributes["puzzle_taked"].Value == "new" ? 1 : 0);
        }

        return collected;
    }
}
