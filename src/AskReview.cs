/*
 * After a delay of show_time seconds, checks saved flags for the current chapter and, when they
 * allow, builds Russian or English rating prompt text.
 */
using UnityEngine;

public class AskReview : MonoBehaviour {

	public float show_time=0.8f;

	void Start () {
		// InvokeStart runs show_time seconds after Start.
		Invoke ("InvokeStart", show_time);
	}

	void InvokeStart()
	{
		try{
			// Chapter 1 is skipped; otherwise getOkReview must be false and getChapterReview must
			// be true for a key like chapter_3.
			if(Game.getI.currentChapter!=1){
				if(!SavesManager.getI.getOkReview()){
					if(SavesManager.getI.getChapterReview("chapter_"+Game.getI.currentChapter)){
						ToAskReview();
					}
				}
			}
		}catch
		{
			// Any exception in these checks is only logged.
			Debug.Log ("Errror AskReview");
		}

	}

	void ToAskReview()
	{
		
		string header="";
		string body="";
		
		if (SavesManager.getI.getCurrentLang() == "ru") {
			header = "Нравится играть в Улитку Боба?";
			body = "Пожалуйста оцените игру, чтобы помочь разработчикам!";
		}
		else{
			header="Enjoying Snail Bob?";
			body="Please Rate it to help the developers!";
		}
	}

	
}
