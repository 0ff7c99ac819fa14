/*
 * Drives the chapter selection screen. Start shows the star total, dresses the Bob skeleton in the
 * saved skin and subscribes to each room's click. Clicking an available room sets Game's current
 * chapter and shows the restart layer, whose shown event then starts level 0 through a
 * to_next_level notification or opens the levels menu; a locked room opens a locked message
 * instead. The main menu button uses the same layer with isToMainMenu set, the shop reapplies the
 * skin when closed, and OnDestroy removes the handlers added in Start.
 */
using UnityEngine;

public class UI_ChooseRooms : MonoBehaviour {
    // app id
    public const string APP_ID = "000000000";
    public const string SNAIL_BOB_1_APP_ID = "000000000";

    public Transform roomsContainer;
    public UI_ChooseRooms_Unlocker unlockRoomButton;

    public tk2dTextMesh totalStarsTxt;
    public Transform starIconForToatal;

    public tk2dUIItem toMainMenuButton;
    public tk2dUIItem toShopButton;

    public Transform[] rooms;

    /// <summary>
    /// Set by showRoomSliderOnNumber to the container offset in room steps.
    /// </summary>
    private int currentItemInRoomsContainer = -1;

    private float leftBorder;
    private float rightBorder;

    public SkeletonAnimation bob;
    private RestartLayer restartLayer;
    private bool isToMainMenu, isLearning;

    //---------------------------

    void Awake()
    {
        // Creating the layer in Awake means restartLayer exists before Start wires up the clicks
        // that show it.
        hideRestartLayer();
    }

    private void hideRestartLayer()
    {
        restartLayer = RestartLayer.add(true, false);
    }

    void Start()
    {
        leftBorder = roomsContainer.transform.position.x;
        // Rooms sit 5 units apart, so with 4 children and leftBorder 0 the right border is -15.
        rightBorder = leftBorder - (roomsContainer.childCount - 1) * 5;

        toMainMenuButton.OnUp += toMainMenuButtonClicked;
        toShopButton.OnUp += toShop;

        refreshRoomsInfo();
        checkBobSkin();

        updateInfoClickedRooms();
    }

    private void refreshRoomsInfo()
    {
        int outOfCollectedStars = 0;
        int collectedStars = 0;
        for (int i = 0; i < rooms.Length; i++)
        {
            Transform room = rooms[i];
            if (room.GetComponent<UI_ChooseRooms_Room>() != null)
            {
                if (room.name == "room_0_learning")
                    outOfCollectedStars += 3;
                else
                    outOfCollectedStars += 90;
                
                collectedStars += room.GetComponent<UI_ChooseRooms_Room>().roomCollectedStars();
            }
        }

        // The label uses SavesManager's totals; the icon is then placed left of the text by its
        // character count.
        totalStarsTxt.text = SavesManager.getI.getNumOfCollectedStars() + "/" + SavesManager.getI.getNumOfTotalStars();
        totalStarsTxt.Commit();
        // Example: "45/273" has 6 characters, giving x = -1.02 + 0.04 - 0.05 = -1.03.
        starIconForToatal.localPosition = new Vector3(-totalStarsTxt.NumTotalCharacters() * 0.34f / 2f + (totalStarsTxt.NumTotalCharacters() - 4)*0.02f - 0.05f, 0.044f, 0f);
    }

    //----------------------------------------------------------------------------------------------

    private void updateInfoClickedRooms()
    {
        for (int i = 0; i < rooms.Length; i++)
        {
            Transform room = rooms[i];
            if (room.GetComponent<UI_ChooseRooms_Room>() != null)
            {
                room.GetComponent<tk2dUIItem>().OnUpUIItem += enterRoom;
            }
        }
    }

    void enterRoom(tk2dUIItem uiItem)
    {
        // chapterNum is used as an index into rooms, so rooms must be ordered so that rooms[n] is
        // chapter n.
        roomClicked(uiItem.gameObject.GetComponent<UI_ChooseRooms_Room>().chapterNum);
    }

    //clicked
    private void roomClicked(int currentRoom)
    {
        if (rooms[currentRoom].GetComponent<UI_ChooseRooms_Room>() != null && rooms[currentRoom].GetComponent<UI_ChooseRooms_Room>().isAvailable)
        {
            Game.getI.currentChapter = rooms[currentRoom].GetComponent<UI_ChooseRooms_Room>().chapterNum;

            // The learning room sets isLearning so restartLayerShowed starts level 0 instead of
            // opening the levels menu, and fires a fadein event on PlaylistController if one
            // exists.
            if (rooms[currentRoom].name == "room_0_learning")
            {
                isLearning = true;
                if (GameObject.Find("PlaylistController"))
                    GameObject.Find("PlaylistController").GetComponent<EventSounds>().ReceiveEvent("fadein", Vector3.zero);
            }
            else
            {

            }

            isToMainMenu = false;
            // restartLayerShowed removes itself first, so the handler runs once per subscription.
            restartLayer.onShowed_evnt += restartLayerShowed;
            restartLayer.show();
        }
        else
        {
            // room_4 is checked by name first and gets the coming-chapter message plus an
            // analytics event instead of a star requirement.
            if (rooms[currentRoom].name == "room_4")
            {
                UI_LockedMessage uiLockedMessage = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedComingChapter, 0, 0);
                UI_Overlay.add();
                UnityAnalyticsIntegration.CustomStringEvent("Chapter4_Coming", "Scene", "SelectChapter");
            }
            else if (rooms[currentRoom].GetComponent<UI_ChooseRooms_Room>() != null && rooms[currentRoom].GetComponent<UI_ChooseRooms_Room>().isRoom)
            {
                int needToUnlockStars = rooms[currentRoom].GetComponent<UI_ChooseRooms_Room>().needStarsToUnlock;

                UI_LockedMessage uiLockedMessage = UI_LockedMessage.add(UI_LockedMessage.LockedMessageType.lockedChapter, needToUnlockStars, 0);

                // The needed star count is also written into the message's
                // locked_chapter/first_need/num_text mesh.
                uiLockedMessage.transform.FindChild("locked_chapter").FindChild("first_need").FindChild("num_text").GetComponent<tk2dTextMesh>().text = needToUnlockStars.ToString();
                uiLockedMessage.transform.FindChild("locked_chapter").FindChild("first_need").FindChild("num_text").GetComponent<tk2dTextMesh>().Commit();
                UI_Overlay.add();
            }
        }
    }

    //top menu
    private void toMainMenuButtonClicked()
    {
        isToMainMenu = true;
        restartLayer.onShowed_evnt += restartLayerShowed;
        restartLayer.show();
    }

    private void restartLayerShowed(RestartLayer layer_in)
    {
        Debug.Log(GlobalScenesManager.instance.currentLevel);
        restartLayer.onShowed_evnt -= restartLayerShowed;

        if( isToMainMenu ) {
            GlobalScenesManager.instance.toMainMenu(this);
        } else {
            if (isLearning)
            {
                Game.getI.currentLevel = 0;
                NotificationCenter.getI.postNotification("to_next_level", this);
            }
            else
            {
                GlobalScenesManager.instance.toLevelsMenu(this);
            }
        }
    }

    private void showRoomSliderOnNumber(int roomNumber)
    {
        // Example: roomNumber 1 gives item 0 and x -2.529724; roomNumber 3 gives -2 and x
        // -12.529724, 5 units per room.
        currentItemInRoomsContainer = -roomNumber + 1;
        Vector3 currRoomContainerpos = new Vector3(-2.529724f + 5 * currentItemInRoomsContainer, 0.0f, 0.0f);
        roomsContainer.localPosition = currRoomContainerpos;
    }

    //-------------------------------- shop --------------------------------

    private void toShop()
    {
        UI_Overlay.add();
        UI_Shop.add(true).toClose_evnt += closedShop;
    }

    private void closedShop(UI_Shop shop)
    {
        UI_Overlay.remove();

        // Reapplies the skin since it may have changed in the shop, then detaches so a later shop
        // gets one handler.
        checkBobSkin();

        shop.toClose_evnt -= closedShop;
    }

    //top menu
    private void showAchievementsUI()
    {
    }

    //---------------------------------------------------
    //----------------------clear------------------------
    private void removeListenerClickedRooms()
    {
        for (int i = 0; i < rooms.Length; i++)
        {
            Transform room = rooms[i];
            if (room.GetComponent<UI_ChooseRooms_Room>() != null)
            {
                room.GetComponent<tk2dUIItem>().OnUpUIItem -= enterRoom;
            }
        }
    }

    //----------------------------------------
    private void checkBobSkin()
    {
        string currentSkin = SavesManager.getI.getCurrentSkin();

        // "default" clears the head attachment but keeps the easy cover; other names X map to
        // head_X and cover_X.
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

        // The attachments were changed on the skeleton data, so Reset rebuilds the skeleton to
        // show them.
        bob.Reset();
    }

    void OnDestroy()
    {
        Debug.Log("destroy listener");

        // Removes every handler added in Start so the buttons and rooms stop calling into this
        // destroyed object.
        toShopButton.OnUp -= toShop;
        toMainMenuButton.OnUp -= toMainMenuButtonClicked;

        removeListenerClickedRooms();
    }
}
