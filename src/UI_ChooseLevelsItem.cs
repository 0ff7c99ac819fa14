/*
 * Shows one level slot. configurate picks the chapter's open or closed frame, the star and puzzle
 * icons and the number text. It stores levelNum for the click handler to read. For locked levels
 * it hides those details and disables the collider so the slot can't be clicked.
 */
using UnityEngine;

public class UI_ChooseLevelsItem : MonoBehaviour 
{
	public string path;

	public tk2dTextMesh levelNumTxt;
	public tk2dSprite stars;
	public tk2dSprite puzzle;

	public int levelNum;

	/// <summary>
	/// Configurate the specified level view.
	/// </summary>
	/// <param name="isLocked_in">Если уровень заблокирован - true.</param>
	public void configurate(bool isLocked_in, int starsState_in, int puzzleNum_in, string puzzleState_in, int levelNum_in, int chapterNum_in)
	{
		bool isPuzzleTaken = (puzzleState_in == "true" || puzzleState_in == "new") ? true : false;

		string levelTemplate = (isLocked_in) ? "pl_lev_close_r" : "pl_lev_open_r";

		// E.g. an open level in chapter 2 uses "pl_lev_open_r2".
		levelTemplate += chapterNum_in.ToString();
		
		this.GetComponent<tk2dSprite>().SetSprite(levelTemplate);
		
		if(puzzleNum_in == -1)
		{
			puzzle.gameObject.SetActive(false);
		}
		else
		{
			// The icon is shown only for unlocked levels that hold a puzzle part, with "yes" when
			// the part's state is "true" or "new".
			puzzle.gameObject.SetActive(!isLocked_in);
			
			string puzzleTemplate = "puzzle_fo_pl_lev_";
			puzzleTemplate += (isPuzzleTaken) ? "yes" : "no";
			
			puzzle.SetSprite(puzzleTemplate);
		}
		
		
		// The star count selects the sprite, e.g. 3 gives "star_fo_pl_lev_3".
		stars.SetSprite("star_fo_pl_lev_" + starsState_in);	
		
		levelNumTxt.text = levelNum_in.ToString();
		
		levelNumTxt.Commit();

		this.levelNum = levelNum_in;
		
		//Если уровень заблокирован - выключаем графику звёзд и возможность нажатия
		stars.gameObject.SetActive(!isLocked_in);
		
		this.GetComponent<BoxCollider>().enabled = !isLocked_in;
		
		levelNumTxt.gameObject.SetActive(!isLocked_in);
	}
}
