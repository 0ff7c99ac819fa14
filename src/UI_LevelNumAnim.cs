/*
 * Writes the current chapter and level, e.g. 3 - 7, into the attached text mesh.
 */
using UnityEngine;

public class UI_LevelNumAnim : MonoBehaviour
{
		// Use this for initialization
		void Start ()
		{
				GetComponent<tk2dTextMesh> ().text = Game.getI.currentChapter + " - " + Game.getI.currentLevel;
				GetComponent<tk2dTextMesh> ().Commit ();
		}
}
