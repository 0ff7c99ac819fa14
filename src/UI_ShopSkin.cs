/*
 * Draws one wardrobe tile. configurate stores the skin's config node, picks head and cover sprites
 * by the same naming rules UI_Shop uses for the preview, greys out locked tiles and shows how to
 * unlock them. A press, or a tap that UI_Shop's raycast turns into an onMouseUp call, raises
 * onChoosed_evnt with the tile for UI_Shop to handle.
 */
using System;
using System.Xml;
using UnityEngine;

public class UI_ShopSkin : MonoBehaviour
{
	//----- ANIMATED OBJECTS-----//
	public tk2dSprite headSkin;
	public tk2dSprite coverSkin;

	public GameObject selectedLayer;

	public GameObject lockedObj;
	public tk2dSprite lockedIcon;
	public tk2dTextMesh lockedNum;
	
	public tk2dSprite dollHead;
	public tk2dSprite dollCover;

	public GameObject chapterDescription;
	public GameObject levelDescription;

	//------ VALUES ------//
	public bool isLocked;
	private string skinName;
	public XmlNode data;

	//----- EVENTS -------//
	public event Action<UI_ShopSkin> onChoosed_evnt;
	//----- PUBLIC METHODS -------//
	public void configurate(bool isSelected, bool isLockedSkin, XmlNode skinData)
	{
		data = skinData;
		skinName = skinData.Attributes ["name"].Value;

		if (skinName == "default")
		{
			headSkin.gameObject.SetActive (false);
			coverSkin.SetSprite ("cover_easy");
		}else if (skinName == "easy")
		{
			headSkin.SetSprite ("head_easy_1");
			coverSkin.SetSprite ("cover_easy");
		}else
		{
			headSkin.SetSprite ("head_" + skinName);
			coverSkin.SetSprite ("cover_" + skinName);
		}

		if (isLockedSkin)
		{
			// Locked tiles get 160/255 grey on all four sprites; an unlocked call sets no colour.
			Color lockedColor = new Color (160 / 255f, 160 / 255f, 160 / 255f, 1f);
			headSkin.color = lockedColor;
			coverSkin.color = lockedColor;
			dollHead.color = lockedColor;
			dollCover.color = lockedColor;
		}

		selectedLayer.SetActive (isSelected);
		isLocked = isLockedSkin;
		lockedObj.SetActive (isLocked);

		if(isLocked)
		{
			// Level unlocks show "chapter-level", e.g. need_chapter 2 and need_level 5 give "2-5".
			// Other types show an icon named <type>_fo_closed_conditions with the item count, and
			// puzzle also moves both and shows the chapter.
			var unlockType = skinData.Attributes ["need_type"].Value;

			if (unlockType == "level")
			{
				lockedNum.gameObject.SetActive (false);
				lockedIcon.gameObject.SetActive (false);

				levelDescription.SetActive (true);
				levelDescription.transform.FindChild ("chapter_level_num_txt").GetComponent<tk2dTextMesh> ().text = 
					data.Attributes ["need_chapter"].Value + "-" + data.Attributes ["need_level"].Value;
				levelDescription.transform.FindChild ("chapter_level_num_txt").GetComponent<tk2dTextMesh> ().Commit ();
			}
			else
			{
				lockedIcon.SetSprite (unlockType + "_fo_closed_conditions");

				var numForUnlock = Convert.ToInt32(skinData.Attributes ["num_items_for_unlock"].Value);
				lockedNum.text = numForUnlock.ToString();
				lockedNum.Commit ();

				if (unlockType == "puzzle") 
				{
					lockedIcon.transform.localPosition = new Vector3 (-0.157f, -0.09f, -0.001f);
					lockedNum.transform.localPosition = new Vector3 (-0.542f, -0.09f, -0.001f);

					chapterDescription.SetActive (true);
					chapterDescription.transform.FindChild ("num_txt").GetComponent<tk2dTextMesh> ().text = 
						data.Attributes ["need_chapter"].Value;
					chapterDescription.transform.FindChild ("num_txt").GetComponent<tk2dTextMesh> ().Commit ();
				}
			}


		}

		// Each configurate call adds one more OnUp subscription on the tile's UI item.
		GetComponent<tk2dUIItem>().OnUp += onMouseUp;
	}
	void OnDestroy()
	{
		// Drops all subscribers so the destroyed tile holds no handler references.
		onChoosed_evnt = null;
	}
	//----- MOUSE EVENTS -------//
	public void onMouseUp()
	{
		if (onChoosed_evnt != null) onChoosed_evnt(this);
	}
}
