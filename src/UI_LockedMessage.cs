/*
 * Shows a modal locked-item message. add instantiates the LockedMessage prefab under a new
 * container placed in front of the 2D camera. configurate activates the panel for the given type
 * and triggers the show animation. Pressing OK starts the hide animation, and the container is
 * destroyed shortly after.
 */
using UnityEngine;

public class UI_LockedMessage : MonoBehaviour
{
	public tk2dUIItem okBtn;
	public GameObject lockedLevels;
	public GameObject lockedSkin;
	public GameObject lockedChapter;
	public GameObject lockedComingChapter;

	public enum LockedMessageType {lockedLevels, lockedSkin, lockedChapter, lockedComingChapter};

	public static UI_LockedMessage add(LockedMessageType type, int numOfStarsNeed = 0, int numOfPuzzlesNeed = 0)
    {
        var prefabRes = Resources.Load("prefabs/UI/LockedMessage");
        var go = Instantiate(prefabRes) as GameObject;

		var container = new GameObject ("Locked Message Container");
		container.transform.position = new Vector3 (0, 0, tk2dCamera.Instance.transform.position.z + 70);
		// Children sit under this container, so destroying it in remove takes the whole message
		// with it.
		go.transform.parent = container.transform;

        var uiInterf = go.GetComponent<UI_LockedMessage>();
        uiInterf.configurate(type, numOfStarsNeed, numOfPuzzlesNeed);

        return uiInterf;
    }

	public void configurate (LockedMessageType type, int numOfStarsNeed, int numOfPuzzlesNeed)
	{
		okBtn.OnUp += hide;

		switch (type)
		{
		case LockedMessageType.lockedLevels:
			// Only the locked-levels case adds an overlay here.
			UI_Overlay.add ();
			fixBonusLevelLang ();
			lockedLevels.SetActive (true);
			break;
		case LockedMessageType.lockedSkin:
			lockedSkin.SetActive (true);
			break;
		case LockedMessageType.lockedChapter:
			// The chapter text is shifted for some languages before its panel is shown.
			fixChapterLevelLang ();
			lockedChapter.SetActive (true);
			break;
		case LockedMessageType.lockedComingChapter:
			lockedComingChapter.SetActive (true);
			break;
		}

		show ();
	}

	void show ()
	{
		SoundsManager.getI ().callAction ("item_locked");
		this.GetComponent<Animator> ().SetTrigger ("show");
	}

	void hide ()
	{
		// Unsubscribing first means a second tap cannot replay hide. remove runs 0.5 s later,
		// while the hide animation plays.
		okBtn.OnUp -= hide;
		this.GetComponent<Animator> ().SetTrigger ("hide");
		UI_Overlay.remove ();

		Invoke ("remove", 0.5f);
	}

	void fixBonusLevelLang ()
	{
		// For some languages the second_need text is moved down by a fixed per-language amount;
		// for any other language it keeps its prefab position.
		if (SavesManager.getI.getCurrentLang () == "ja")
		{
			Transform secondText = transform.FindChild ("locked_levels").transform.FindChild ("second_need");
			secondText.position = new Vector3 (secondText.position.x, secondText.position.y - 1.1f, secondText.position.z);
		}
		else if (SavesManager.getI.getCurrentLang () == "ko-KR")
		{
			Transform secondText = transform.FindChild ("locked_levels").transform.FindChild ("second_need");
			secondText.position = new Vector3 (secondText.position.x, secondText.position.y - 0.7f, secondText.position.z);
		}
        else if (SavesManager.getI.getCurrentLang() == "sl")
        {
            Transform secondText = transform.FindChild("locked_levels").transform.FindChild("second_need");
            secondText.position = new Vector3(secondText.position.x, secondText.position.y - 1.3f, secondText.position.z);
        }
	}

	void fixChapterLevelLang ()
	{
		if (SavesManager.getI.getCurrentLang () == "ja")
		{
			Transform firstText = transform.FindChild ("locked_chapter").transform.FindChild ("first_need");
			firstText.position = new Vector3 (firstText.position.x, firstText.position.y - 0.7f, firstText.position.z);
		}
		else if (SavesManager.getI.getCurrentLang () == "ko-KR")
		{
			Transform firstText = transform.FindChild ("locked_chapter").transform.FindChild ("first_need");
			firstText.position = new Vector3 (firstText.position.x, firstText.position.y - 0.5f, firstText.position.z);
		}
		else if (SavesManager.getI.getCurrentLang () == "cs")
		{
			Transform firstText = transform.FindChild ("locked_chapter").transform.FindChild ("first_need");
			firstText.position = new Vector3 (firstText.position.x, firstText.position.y - 1.0f, firstText.position.z);
		}
		else if (SavesManager.getI.getCurrentLang () == "sl")
		{
			Transform firstText = transform.FindChild ("locked_chapter").transform.FindChild ("first_need");
			firstText.position = new Vector3 (firstText.position.x, firstText.position.y - 0.7f, firstText.position.z);
		}
	}

	void remove ()
	{
		okBtn.OnUp -= remove;

		UI_Overlay.remove ();

		// Destroys the container created in add, which also destroys this message. This requires
		// the message to have been created through add, so that a parent exists.
		Destroy (transform.parent.gameObject);
	}
}
