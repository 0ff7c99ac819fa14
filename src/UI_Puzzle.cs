/*
 * Shows the current chapter's puzzle picture. Start gathers the fr_ sprites, reads which of the
 * chapter's levels have their piece taken, shows old pieces at once and keeps new ones hidden.
 * Reading also rewrites each new mark to true and saves, so a piece animates as new only once.
 * Half a second later a coroutine fades the new pieces in one at a time, and when 12 pieces are
 * counted the chapter's Spine picture plays its transition and then loops. Back goes through the
 * restart layer, and either closes this panel in place or returns to the levels menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Spine;
using UnityEngine;

	public class UI_Puzzle:MonoBehaviour
	{
		public  SkeletonAnimation[] puzzleAnimations;

        ArrayList newPieces = new ArrayList();
        ArrayList puzzlePieces;
        int currentChapter;
        int numOfKnown = 0;
        bool isInOverlay;
        RestartLayer restartLayer;


		public event System.Action<UI_Puzzle> onClose_evnt;

    void Awake(){
        hideRestartLayer();
    }

    void hideRestartLayer()
    {
        restartLayer = RestartLayer.add(true, false);
    }

		void Start (){
		      puzzlePieces = new ArrayList();
				Transform container = transform.FindChild ("puzzle");
				// Looks pieces up by the names fr_1 to fr_childCount, so every child of the
				// container must follow that 1-based naming; puzzlePieces[k-1] is piece k.
				for (int i=1; i<=container.childCount; i++) {
						puzzlePieces.Add (container.FindChild ("fr_" + i).GetComponent<tk2dSprite> ());
						
				}
        currentChapter = Game.getI.currentChapter;
        checkCurrentPuzzles();
        Invoke("showAfterDelay", 0.5f);
    }

    /// <summary>
    /// Child i of the chapter's save node is paired with the config of level i+1, whose
    /// puzzle_part_num names the piece. true marks a piece already shown and new marks one earned
    /// since the last visit; both add to numOfKnown, and any other value is skipped.
    /// </summary>
    void checkCurrentPuzzles()
    {
        XmlNode tmpXml = SavesManager.getI.getRoomSaves(currentChapter);
        ArrayList takedPuzzles = new ArrayList();
        ArrayList newPuzzles = new ArrayList();
        for (int i = 0; i < tmpXml.ChildNodes.Count; i++)
        {
            if (tmpXml.ChildNodes[i].Attributes["puzzle_taked"].Value == "true")
            {
                takedPuzzles.Add(LevelsConfigManager.getI.getLevelConfig(currentChapter, i + 1).Attributes["puzzle_part_num"].Value);
                numOfKnown++;
            }
            if (tmpXml.ChildNodes[i].Attributes["puzzle_taked"].Value == "new")
            {
                newPuzzles.Add(LevelsConfigManager.getI.getLevelConfig(currentChapter, i + 1).Attributes["puzzle_part_num"].Value);
                // Rewriting new to true in the save document, and saving below, keeps the piece
                // from animating again on a later visit.
                tmpXml.ChildNodes[i].Attributes["puzzle_taked"].Value = "true";
                numOfKnown++;
            }
        }
        SavesManager.getI.save();
        showCurrentPuzzles(takedPuzzles, newPuzzles);
    }

    void showAfterDelay()
    {
        StartCoroutine("animateNewPieces", newPieces);
    }

    void hideAllPieces()
    {
        foreach (tk2dSprite tmp_sprite in puzzlePieces)
        {
            tmp_sprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Old pieces are activated with the sprite fragment_&lt;part&gt;_r&lt;chapter&gt;, so part 3
    /// in chapter 2 gives fragment_3_r2. New pieces get their sprite and alpha 0 but stay inactive
    /// until the coroutine reaches them. The appear sound is called once per new piece here, not as
    /// each one fades in.
    /// </summary>
    void showCurrentPuzzles(ArrayList takedPuzzles, ArrayList newPuzzles)
    {
        hideAllPieces();
        newPieces = new ArrayList();
        for (int i = 0; i < takedPuzzles.Count; i++)
        {
            ((tk2dSprite)puzzlePieces[Convert.ToInt32(takedPuzzles[i].ToString()) - 1]).gameObject.SetActive(true);
            ((tk2dSprite)puzzlePieces[Convert.ToInt32(takedPuzzles[i].ToString()) - 1]).SetSprite("fragment_" + Convert.ToInt32(takedPuzzles[i].ToString()) + "_r" + currentChapter);
        }
        for (int i = 0; i < newPuzzles.Count; i++)
        {
            ((tk2dSprite)puzzlePieces[Convert.ToInt32(newPuzzles[i].ToString()) - 1]).color = new Color(255f, 255f, 255f, 0);
            ((tk2dSprite)puzzlePieces[Convert.ToInt32(newPuzzles[i].ToString()) - 1]).SetSprite("fragment_" + Convert.ToInt32(newPuzzles[i].ToString()) + "_r" + currentChapter);
            newPieces.Add(puzzlePieces[Convert.ToInt32(newPuzzles[i].ToString()) - 1]);
            SoundsManager.getI().callAction("puzzle_appear");
        }
    }

    IEnumerator animateNewPieces(object value)
    {
        ArrayList newPieces = value as ArrayList;

        // Pieces fade one after another. Each gains 5 alpha per second, so at 60 frames per second
        // a piece needs about 12 frames, roughly 0.2 s, before the next one starts.
        for (int i = 0; i < newPieces.Count; i++)
        {
            ((tk2dSprite)newPieces[i]).gameObject.SetActive(true);
            while(true)
            {
                ((tk2dSprite)newPieces[i]).color += new Color(0, 0, 0, 5f*Time.deltaTime);
                yield return Time.deltaTime;
                if (((tk2dSprite)newPieces[i]).color.a >= 1)
                {
                    break;
                }
            }
        }

        // Checked only after every new piece has faded. With no new pieces, a complete puzzle
        // still plays the transition each time the panel opens.
        if (numOfKnown == 12)
        {
            showPuzzleAnimation(true);
        }
    }

    /// <summary>
    /// isNew true plays transition_in_the_picture once and waits for its End event; false goes
    /// straight to the looping obsession animation. The animation is picked at index chapter minus
    /// 1.
    /// </summary>
    void showPuzzleAnimation(bool isNew)
    {
        showSkin();
        if (isNew)
        {
            puzzleAnimations[currentChapter - 1].gameObject.SetActive(true);
            puzzleAnimations[currentChapter - 1].loop = false;
            puzzleAnimations[currentChapter - 1].AnimationName = "transition_in_the_picture";
            puzzleAnimations[currentChapter - 1].Reset();
            puzzleAnimations[currentChapter - 1].state.End += onPuzzleAnimationShowed;
        }
        else
        {
            onPuzzleAnimationShowed();
        }
    }

    /// <summary>
    /// The optional parameters let this serve both as the End handler and as a direct call. It
    /// unsubscribes itself, so the end of a later animation does not run it again.
    /// </summary>
    void onPuzzleAnimationShowed(Spine.AnimationState state = null, int trackIndex = 0)
    {
        puzzleAnimations[currentChapter - 1].gameObject.SetActive(true);
        puzzleAnimations[currentChapter - 1].state.End -= onPuzzleAnimationShowed;
        puzzleAnimations[currentChapter - 1].loop = true;
        puzzleAnimations[currentChapter - 1].AnimationName = "obsession";
        puzzleAnimations[currentChapter - 1].Reset();
    }

    /// <summary>
    /// The completion sound plays once per chapter, tracked by a saved flag; the chapter here comes
    /// from SavesManager, not from currentChapter.
    /// </summary>
    void showSkin()
    {
        if (SavesManager.getI.getPuzzleSndPlayed(SavesManager.getI.getCurrentChapter()) == false)
        {
            SoundsManager.getI().callAction("puzzle_complete");
            SavesManager.getI.setPuzzleSndPlayed(SavesManager.getI.getCurrentChapter(), true);
        }
    }

    void onShopBtnClicked()
    {
        UI_Overlay.add();
        // Opens the shop with the teaser puzzle plus the chapter number, for example puzzle2. The
        // shop's parent keeps its x and y, and its z ends at -85.
        UI_Shop shop = UI_Shop.add(true, false, teaser_name_in: "puzzle" + currentChapter);
        shop.transform.parent.position += new Vector3(0, 0, -55f);
        shop.transform.parent.position = new Vector3(shop.transform.parent.position.x, shop.transform.parent.position.y, -85f);
        shop.toClose_evnt += closedShop;
        transform.FindChild("shop_overlay").gameObject.SetActive(true);
    }

    void closedShop(UI_Shop shop)
    {
        transform.FindChild("shop_overlay").gameObject.SetActive(false);
        UI_Overlay.remove();
        shop.toClose_evnt -= closedShop;
    }

    void onBackBtnClicked()
    {
        // If a level_template object exists, closing only destroys this panel and hides the layer
        // instead of changing scene.
        if (GameObject.Find("level_template") != null)
        {
            isInOverlay = true;
        }
        restartLayer.onShowed_evnt += restartLayerShowed;
        restartLayer.show();
    }

    void restartLayerShowed(RestartLayer layer_in)
    {
        // onClose_evnt is raised first, once the layer is shown, on both paths.
        if (onClose_evnt != null) onClose_evnt(this);
		restartLayer.onShowed_evnt -= restartLayerShowed;
        if (isInOverlay)
        {
            layer_in.hide();
            Destroy(this.gameObject);
        }
        else
        {
            GlobalScenesManager.instance.toLevelsMenu(this);
        }
    }
	}
