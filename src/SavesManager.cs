/*
 * Keeps player progress and settings in two XML documents, saves.xml and prefs.xml in the
 * persistent data path, each seeded from a bundled resource when its file is missing. The first
 * read of either saves or prefs loads both, reloads the achievements document and writes every
 * file back. Most setters change a node and call save, which rewrites both files. saveLevelResults
 * records stars and puzzle pieces, then unlocks the next level, bonus levels and the next chapter.
 */
using System;
using System.Xml;
using UnityEngine;
using System.IO;

public class SavesManager
{
	
	private XmlDocument _saves;
	private XmlDocument _prefs;
	
	
	public int _numRestart = 0;
	
	
	public SavesManager () {
		mgr = this;
	}
	
	private static SavesManager mgr = new SavesManager();
	
	public static SavesManager getI {
		get{ return mgr; }
	}
	
	public XmlDocument saves {
		get {
			if(_saves == null) 
				loadSaves();
			return _saves;
		}
	}
	
	public XmlDocument prefs {
		get {
			if(_prefs == null) 
				loadSaves();
			return _prefs;
		}
	}
	
	public void loadSaves() {
		
		// Both documents are created before either is filled, so the saves and prefs getters see
		// non-null fields and do not reload recursively during loading.
		_saves = new XmlDocument();
		_prefs = new XmlDocument();
		
		bool _cloud =false;
		bool _cloud_prefs =false;

		if (!_cloud) {
			Debug.Log("load saves from disk");
			if (File.Exists (Application.persistentDataPath + "/saves.xml")) {
				_saves.Load (Application.persistentDataPath + "/saves.xml");
			} else {
				TextAsset saves_template = (TextAsset)Resources.Load ("saves_template", typeof(TextAsset));
				saves.LoadXml (saves_template.text);
			}
				
		} else
			Debug.Log("saves loaded from cloud");

		if (!_cloud_prefs) {
			Debug.Log("load prefs from disk");
			if (File.Exists (Application.persistentDataPath + "/prefs.xml")) {
				_prefs.Load (Application.persistentDataPath + "/prefs.xml");
			} else {
				TextAsset prefs_template = (TextAsset)Resources.Load ("system_preferences", typeof(TextAsset));
				prefs.LoadXml (prefs_template.text);
			}
			
		} else
			Debug.Log("prefs loaded from cloud");

		// The achievements document is reloaded and saved here too, so its file is rewritten
		// whenever saves first load or removeSaves runs.
		AchievementsManager.instance.loadDocument ();
		AchievementsManager.instance.UpdateSave ();

		// Writing back at once means both files exist after the first run, even when only
		// templates were loaded.
		save ();
	}
	

	public XmlNode getRoomsSaves() {
		return saves.SelectSingleNode("//rooms");
		}
	
	public XmlNode getLevelSaves(int chapterNum_in, int levelNum_in) {
		// Chapters are direct indices under rooms, while levels are 1-based: (2, 5) reads
		// ChildNodes[2].ChildNodes[4].
		return getRoomsSaves().ChildNodes[chapterNum_in].ChildNodes[levelNum_in-1];
	}
	
	
	public void save() {
		File.Delete (Application.persistentDataPath + "/saves.xml");
		saves.Save(Application.persistentDataPath + "/saves.xml");
		
		File.Delete (Application.persistentDataPath + "/prefs.xml");
		prefs.Save(Application.persistentDataPath + "/prefs.xml");
	}
	
	public void saveLevelResults(int chapterNum_in, int levelNum_in, int numOfStars_in, bool puzzleIsCollected, bool isHelped_in = false) {
		Debug.Log("saveLevelResults "+chapterNum_in+"_"+levelNum_in);
		// For chapter 0, levels below 4 record nothing and unlock nothing.
		if(chapterNum_in == 0 && levelNum_in < 4)
			return;
		XmlNode levelData = getLevelSaves(chapterNum_in, levelNum_in);
		// Keeps the best result: stored 2 with a new 3 becomes 3, while stored 3 with a new 1
		// stays 3.
		levelData.Attributes["stars"].Value = (Convert.ToInt32(levelData.Attributes["stars"].Value) < numOfStars_in) ? numOfStars_in.ToString() : levelData.Attributes["stars"].Value;
		// Only a first pickup, while puzzle_taked is still 'false', counts: the chapter's
		// num_of_new rises by one and the level becomes 'new'. The puzzles list is indexed by
		// chapterNum_in-1, unlike rooms.
		if((puzzleIsCollected) && (levelData.Attributes["puzzle_taked"].Value == "false")) { 
			XmlNode chapterPuzzles = saves.SelectSingleNode("//puzzles").ChildNodes[chapterNum_in-1];
			int totalNum = Convert.ToInt32(chapterPuzzles.Attributes["num_of_new"].Value);
			chapterPuzzles.Attributes["num_of_new"].Value = (totalNum +1).ToString();
			levelData.Attributes["puzzle_taked"].Value = "new";
		}
		if(isHelped_in) {
			// Only a true value is written, as 'True', so a false argument never clears an earlier
			// helped mark.
			levelData.Attributes["helped"].Value = isHelped_in.ToString();
		}
		replaceXmlNodes(saves.SelectSingleNode("//rooms").ChildNodes[chapterNum_in].ChildNodes[levelNum_in-1], levelData);
		save();
		
		// The next level opens only in chapters above 0 and below level 25, so levels 26 to 30
		// open only through checkToUnlockBonusLevels.
		if((levelNum_in < 25) && (chapterNum_in > 0)) {
			unlockLevel(chapterNum_in, levelNum_in+1);
		}
		if(chapterNum_in > 0) {
			checkToUnlockBonusLevels (chapterNum_in);
		}
		checkToUnlockNextChapter(chapterNum_in);
		
	}
	
	private void unlockLevel(int chapterNum_in, int levelNum_in) {
		XmlNode levelData = getLevelSaves(chapterNum_in, levelNum_in);
		levelData.Attributes["is_available"].Value = "true";
		replaceXmlNodes(saves.SelectSingleNode("//rooms").ChildNodes[chapterNum_in].ChildNodes[levelNum_in-1], levelData);
		save();
	}

	private void checkToUnlockBonusLevels(int chapterNum_in) {
		// Exactly 12 collected items ('true' or 'new') in the chapter unlock levels 26 through 30,
		// and each unlockLevel call saves separately.
		if (getNumCollectedPuzzleItems (chapterNum_in) == 12) {
			for (int i = 26; i < 31; i++) {
				unlockLevel (chapterNum_in, i);				
				
			}
		} 
	}
	
	private void replaceXmlNodes(XmlNode oldNode_in, XmlNode newNode_in) {
		oldNode_in.ParentNode.ReplaceChild(newNode_in, oldNode_in);
	}
	
	public XmlNode getRoomSaves(int chapterNum_in) {
		return getRoomsSaves().ChildNodes[chapterNum_in];
	}
	
	private void checkToUnlockNextChapter(int chapterNum_in) {
		Debug.Log("checkToUnlockNextChapter = "+chapterNum_in);
		// Chapters 3 and above have no next chapter to open, and a next chapter that is already
		// available is left alone.
		if(chapterNum_in >= 3)
			return;
		XmlNode nextChapter = getRoomSaves(chapterNum_in+1);
		if(nextChapter.Attributes["is_available"].Value == "true")
			return;
		int neededStartNum = Convert.ToInt32(nextChapter.Attributes["stars_to_unlock"].Value);
		// Stars are totalled over every chapter, not just this one. Example: stars_to_unlock '60'
		// with 61 stars saved marks the next chapter available.
		if(getNumOfCollectedStars() >= neededStartNum) {
			nextChapter.Attributes["is_available"].Value = "true";
			save();
		}
    }
	
	/// <summary>
	/// Sums the stars attribute of every level in every chapter, the same total as
	/// getNumOfCollectedStars.
	/// </summary>
	public int getLevelNum() {
		int numOfStars = 0;
		XmlNode roomsSaves = getRoomsSaves();
		foreach(XmlNode chapterSaves in roomsSaves.ChildNodes) {
			foreach(XmlNode levelSaves in chapterSaves.ChildNodes) {
				numOfStars = numOfStars + Convert.ToInt32(levelSaves.Attributes["stars"].Value);
			}
		}
	    return numOfStars;
	}
	public bool getAvailableLevel(int _ch, int _lvl)
	{
		XmlNode levelSaves = getLevelSaves(_ch, _lvl);
		return (levelSaves.Attributes["is_available"].Value == "true");
	}
	public bool getAvailableRoom(int _ch)
	{
		XmlNode roomsSaves = getRoomSaves(_ch);
		return (roomsSaves.Attributes["is_available"].Value == "true");
	}

	//==CONFIGS==
	public XmlNode getSkinsConfig() {
		return saves.SelectSingleNode("//skins");
	}
	
	public void setCurrentSkin(string skinName) {
		XmlNode skinsConfig = getSkinsConfig();
		skinsConfig.Attributes["current_skin"].Value = skinName;
		save();
	}
	
	public string getCurrentSkin() {
		XmlNode skinsConfig = getSkinsConfig();
		return skinsConfig.Attributes["current_skin"].Value;
	}
	public void unlockSkinByData(XmlNode skinData) {
		skinData.Attributes["is_available"].Value = "true";
		save ();
	}

	public int getNumOfCollectedStars() {
		int numOfStars = 0;
		XmlNode roomsSaves = getRoomsSaves();
		foreach(XmlNode chapterSaves in roomsSaves.ChildNodes) {
			foreach(XmlNode levelSaves in chapterSaves.ChildNodes) {
				numOfStars += Convert.ToInt32(levelSaves.Attributes["stars"].Value);
			}
		}
		return numOfStars;
	}

	public int getNumOfTotalStars() {
		int numOfStars = 0;
		XmlNode roomsSaves = getRoomsSaves();
		// i stops rising at 4, so only the first four chapter nodes count. Each level counts 3
		// stars, but a chapter with exactly 4 levels counts 3 in all: 4, 10, 10 and 10 levels give
		// 3 + 30 + 30 + 30 = 93.
		int i = 0;
		foreach(XmlNode chapterSaves in roomsSaves.ChildNodes) {
			if(i == 4)
				continue;
			i++;
			if(chapterSaves.ChildNodes.Count == 4)
				numOfStars += 3;
			else {
				foreach(XmlNode levelSaves in chapterSaves.ChildNodes) {
					numOfStars += 3;
				}
			}
		}
		return numOfStars;
	}
	
	public int getNumOfCollectedStarsInChapter(int chapterNum_in) {
		int numOfStars = 0;
		XmlNodeList levelsInChapter = getRoomsSaves().ChildNodes[chapterNum_in].ChildNodes;
		for(int i = 0 ; i < levelsInChapter.Count ; ++i) {
			XmlNode levelSave = levelsInChapter[i];
            numOfStars += Convert.ToInt32(levelSave.Attributes["stars"].Value);
		}
		return numOfStars;
	}

	public int getNumCollectedPuzzleItems(int chapterNum) {
		
		int numPuzzels = 0;
		XmlNode roomsSaves = getRoomsSaves();
		XmlNode chapter = roomsSaves.ChildNodes[chapterNum];
		foreach(XmlNode levelSaves in chapter.ChildNodes) {
			// Both 'true' and 'new' count as collected, so a piece counts as soon as
			// saveLevelResults marks it.
			if(levelSaves.Attributes["puzzle_taked"].Value == "true" || levelSaves.Attributes["puzzle_taked"].Value == "new")
				numPuzzels++;
		}
		return numPuzzels;
	}
	
	public int getNewCollectedPuzzleItemsNum(int chapterNum) {
		// num_of_new is read and reset at index chapterNum-1, matching saveLevelResults.
		return Convert.ToInt32(saves.SelectSingleNode("//puzzles")
			.ChildNodes[chapterNum-1]
            .Attributes["num_of_new"].Value);
	}
	
	
	public void allKnownForPuzzle(int chapterNum) {
		saves.SelectSingleNode("//puzzles")
			.ChildNodes[chapterNum-1]
			.Attributes["num_of_new"].Value = "0";
		save();
	}

    public bool getPuzzleSndPlayed(int chapterNum)
    {
        // The snd flag indexes puzzles by chapterNum itself, not chapterNum-1. Convert.ToBoolean
        // reads the 'True' or 'False' that Convert.ToString writes.
        return Convert.ToBoolean(saves.SelectSingleNode("//puzzles")
            .ChildNodes[chapterNum]
            .Attributes["snd"].Value);
    }


    public void setPuzzleSndPlayed(int chapterNum, bool isPlayed)
    {
        saves.SelectSingleNode("//puzzles")
            .ChildNodes[chapterNum]
            .Attributes["snd"].Value = Convert.ToString(isPlayed);
        save();
    }


	public int getCurrentChapter() {
		// current_chapter is read from the saves document, not prefs, so removeSaves resets it
		// from the template along with progress.
		return System.Convert.ToInt32(saves.SelectSingleNode("//prefs/current_chapter").InnerText);
	}
	
	public void setCurrentChapter(int currentChapterNum) {
		saves.SelectSingleNode("//prefs/current_chapter").InnerText = currentChapterNum.ToString();
		save();
	}

	//---LANGUAGE & GLOBALS-----
	public string getCurrentLang()
	{
		return (prefs.SelectSingleNode("//prefs/lang").InnerText);
	}
	public void setCurrentLang(string lang, bool isByUser)
	{

		XmlNode currLang = prefs.SelectSingleNode("//prefs/lang");
		currLang.InnerText = lang;

		// A false isByUser leaves lang_is_choosed unchanged, so an earlier user choice is never
		// cleared here.
		if (isByUser) {
			//lang was changed by user
			currLang = prefs.SelectSingleNode("//prefs/lang_is_choosed");
			currLang.InnerText = "True";
		}


		save();
	}

	public bool getLangIsChoosedByUser()
	{
		// These flags compare against 'True' exactly, the form bool.ToString writes, so any other
		// spelling reads as false.
		return (prefs.SelectSingleNode("//prefs/lang_is_choosed").InnerText == "True");
	}
	//---------------
		
	public void setMusic(bool value)
	{
		
		XmlNode music = prefs.SelectSingleNode("//prefs/music");
		music.InnerText = value.ToString();
		save();
	}
	
	public bool getMusic()
	{
		return (prefs.SelectSingleNode("//prefs/music").InnerText == "True");
	}

	public void setSounds(bool value)
	{
		
		XmlNode sounds = prefs.SelectSingleNode("//prefs/sounds");
		sounds.InnerText = value.ToString();
		save();
	}
	
	public bool getSounds()
	{
		return (prefs.SelectSingleNode("//prefs/sounds").InnerText == "True");
	}

	public void setCloud(bool value)
	{
		
		XmlNode cloud = prefs.SelectSingleNode("//prefs/cloud");
		cloud.InnerText = value.ToString();
		save();
	}
	
	public bool getCloud()
	{
		return (prefs.SelectSingleNode("//prefs/cloud").InnerText == "True");
	}

	//OkReview
	public void setOkReview(bool value)
	{
		
		XmlNode okreview = prefs.SelectSingleNode("//prefs/okreview");
		okreview.InnerText = value.ToString();
		save();
	}
	
	public bool getOkReview()
	{
		return (prefs.SelectSingleNode("//prefs/okreview").InnerText == "True");
	}

	public void setChapterReview(string nameChapter, bool value)
	{
		
		// nameChapter is used as an element name under prefs, as setFalseAllChapterReview does
		// with chapter_2 to chapter_4.
		XmlNode chapterReview = prefs.SelectSingleNode("//prefs/"+nameChapter);
		chapterReview.InnerText = value.ToString();
		save();
	}

	public void setFalseAllChapterReview()
	{

		for (int i = 2; i <= 4; i++) {
			XmlNode chapterReview = prefs.SelectSingleNode ("//prefs/chapter_" + i);
			chapterReview.InnerText = "False";
		}
		save();
	}

	public bool getChapterReview(string nameChapter)
	{
		return (prefs.SelectSingleNode("//prefs/"+nameChapter).InnerText == "True");
	}
	//------------
	
	public void removeSaves() {
		// Only saves.xml is deleted, so progress reloads from saves_template while prefs.xml is
		// reloaded unchanged.
		File.Delete (Application.persistentDataPath + "/saves.xml");
		loadSaves();
		save();
	}

	public int numRestart
	{
	    get { return _numRestart; }
	}
}
