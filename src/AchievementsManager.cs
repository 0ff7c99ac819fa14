/*
 * Records achievement progress in an XML document kept as achievements.xml in the persistent data
 * path, seeded from the achievements_template resource, and mirrors unlocks to Steam. Check and
 * counter methods read progress from Game and SavesManager and pass earned IDs to
 * achievementUnlocked or completeAchievements. Both set the node's complete attribute through
 * returnNodeByName and rewrite the file, and only achievementUnlocked also stores the ID with
 * Steam.
 */
using UnityEngine;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;



public class AchievementsManager {


    /// <summary>
    /// Each achievement is an 'achievement' element keyed by its name attribute, with complete,
    /// count, validation and percent held as attribute strings; reads go through AchievementXML so
    /// the document is loaded first.
    /// </summary>
    private XmlDocument _AchievementXML;
    
    
    static Dictionary<string, int> em;
    
    
    public AchievementsManager() {

    }

    private static AchievementsManager _instance = new AchievementsManager();
    public static AchievementsManager instance { get { return _instance; } }



    public void achievementUnlocked(string achievementID)
    {
		UnityEngine.Debug.Log(achievementID);
		// Without Steam the method returns before touching the local XML, so the achievement is
		// neither recorded locally nor sent.
		if(!SteamManager.Initialized)
			return;
         

        // The local mark and file rewrite happen once per ID, but the Steam calls below still run
        // on every call.
        if (!localAchievementComplete(achievementID))
        {
            XmlNode currNode = returnNodeByName(achievementID);
            currNode.Attributes["complete"].Value = "true";
            UpdateSave();
        }

        SteamAPI.RunCallbacks();

        SteamUserStats.SetAchievement(achievementID);
        SteamUserStats.StoreStats();
		
		
    }


    #region ACHIEVEMENT XML MANAGING



    private XmlDocument AchievementXML
    {
        get
        {
            if (_AchievementXML == null)
                loadDocument();
            return _AchievementXML;
        }
    }

	/// <summary>
	/// Replaces the in-memory document with the saved file if one exists, otherwise with the
	/// bundled template, dropping unsaved changes either way.
	/// </summary>
	public void loadDocument()
    {
		UnityEngine.Debug.Log("load achievements xml document");
        if (File.Exists(Application.persistentDataPath + "/achievements.xml"))
        {
            _AchievementXML = new XmlDocument();
            _AchievementXML.Load(Application.persistentDataPath + "/achievements.xml");
        }
        else
        {
            TextAsset achievTemplate = (TextAsset)Resources.Load("achievements_template", typeof(TextAsset));
            _AchievementXML = new XmlDocument();
            // _AchievementXML is already assigned here, so reading through the property does not
            // re-enter loadDocument.
            AchievementXML.LoadXml(achievTemplate.text);
        }
        // Saving right after loading makes sure achievements.xml exists after the first run, even
        // when only the template was loaded.
        saveDocument();
    }

	void saveDocument(){
        File.Delete(Application.persistentDataPath + "/achievements.xml");
		AchievementXML.Save(Application.persistentDataPath + "/achievements.xml");
	}

    public void UpdateSave()
    {
		saveDocument();
    }

    public bool localAchievementComplete(string value)
    {
        return this.MyToBoolean(returnNodeByName(value).Attributes["complete"].Value);
    }

    public string localAchievementCount(string value)
    {

        return returnNodeByName(value).Attributes["count"].Value;
    }

    public bool localAchievementValidation(string value)
    {
        return this.MyToBoolean(returnNodeByName(value).Attributes["validation"].Value);
    }


    //set variables


    //set count
    public void writeCount(string value, int count)
    {
        // Changes only the in-memory node; the file keeps the old value until some path calls
        // UpdateSave.
        returnNodeByName(value).Attributes["count"].Value = Convert.ToString(count);
    }

    //set validation
    public void writeValidation(string value)
    {
        returnNodeByName(value).Attributes["validation"].Value = "true";
    }

    //set percent

    public void writePercent(string value, float count)
    {

        returnNodeByName(value).Attributes["percent"].Value = Convert.ToString(count);
    }


    XmlNode returnNodeByName(string NodeName)
    {
        // Scans achievement elements in document order and returns the first whose name matches
        // exactly, or null when none does; every element must carry a name attribute.
        XmlNodeList nodeList = AchievementXML.SelectNodes("//achievement");
        foreach (XmlNode item in nodeList)
        {
            if (item.Attributes["name"].Value == NodeName)
                return item;

        }
        return null;
    }

    bool isReturnAchievements(String name)
    {
        if (localAchievementComplete(name) && localAchievementValidation(name))
        {
            return true;
        }
        else
            return false;
    }
    #endregion

    #region
    //----------------Events -----------------------
    #region OneCounterEveents

    public void CounterToAchievements(String achievementID)
    {

        // Unlike achievementUnlocked, this only marks the ID complete locally, without Steam, and
        // then re-evaluates both master achievements.
        if (!localAchievementComplete(achievementID))
        {
            XmlNode currNode = returnNodeByName(achievementID);
            currNode.Attributes["complete"].Value = "true";
            UpdateSave();
        }
        checkMasterAchievements();
    }

    public void ToCountToAchievements(String achievementID)
    {

        int count = 0;

            // The stored count is parsed, incremented and written back unsaved. Example: stored
            // '29' becomes 30 and unlocks Ghosts_30_Times; the equality test means 31 and above
            // never trigger it again.
            count = Convert.ToInt32( localAchievementCount(achievementID));
        count++;
        if (count == 30)
        {
            achievementUnlocked("Ghosts_30_Times");
        }
        writeCount(achievementID, count);

    }

    void checkMasterAchievements()
    {
        // Every listed ID must be complete locally: all six here for Master_Of_Disaster_1, and all
        // five below for Master_Of_Disaster_2; five of six leaves counter at 5 and nothing
        // unlocks.
        int counter = 0;
        
        if(localAchievementComplete("Frog_1_Times"))
            counter++;
        if(localAchievementComplete("Lizzard_1_Times"))
            counter++;
        if(localAchievementComplete("Worm_1_Times"))
            counter++;
        if(localAchievementComplete("Spider_1_Times"))
            counter++;
        if(localAchievementComplete("Crocodile_1_Times"))
            counter++;
        if (localAchievementComplete("Crab_1_Times"))
            counter++;

        if (counter == 6)
        {
            achievementUnlocked("Master_Of_Disaster_1");
            // This records the master locally even when Steam is not initialized, since
            // achievementUnlocked returns early in that case.
            completeAchievements("Master_Of_Disaster_1");
        }
        //------------------------------
        counter = 0;

        if (localAchievementComplete("Fall_1_Times"))
            counter++;
        if (localAchievementComplete("Fire_1_Times"))
            counter++;
        if (localAchievementComplete("Water_1_Times"))
            counter++;
        if (localAchievementComplete("Trap_1_Times"))
            counter++;
        if (localAchievementComplete("Sand_1_Times"))
            counter++;

        if (counter == 5)
        {
            achievementUnlocked("Master_Of_Disaster_2");
            completeAchievements("Master_Of_Disaster_2");
        }
    }

    void completeAchievements(String ID)
    {
        if (!localAchievementComplete(ID))
        {
            XmlNode currNode = returnNodeByName(ID);
            currNode.Attributes["complete"].Value = "true";
            UpdateSave();
        }
    }
    #endregion
    #endregion

    #region Events Listeners

    public void checkLevelAchievements()
    {
        // The chapter comes from SavesManager and the level from Game's in-memory field; a
        // matching pair resends its ID to Steam on every call.
        if (Game.getI.currentChapter == 0 && Game.getI.currentLevel == 4) //Tutorial complete
        {
            achievementUnlocked("Tutorial_Complete");
        }

        if (Game.getI.currentChapter == 1 && Game.getI.currentLevel == 25)
            achievementUnlocked("Chapter_1_Complete");
        
        if (Game.getI.currentChapter == 2 && Game.getI.currentLevel == 25)
            achievementUnlocked("Chapter_2_Complete");
        if (Game.getI.currentChapter == 3 && Game.getI.currentLevel == 25)
            achievementUnlocked("Chapter_3_Complete");

    }

    public void checkStarsAchievements()
    {
        // The thresholds are tested independently, so reaching 273 stars at once unlocks both;
        // each test sums all saved stars again.
        if (SavesManager.getI.getNumOfCollectedStars() >= 150)
            achievementUnlocked("Collect_150_Stars");

        if (SavesManager.getI.getNumOfCollectedStars() >= 273)
            achievementUnlocked("Collect_273_Stars");
        
    }

    public void checkPuzzleAchievements()
    {
        // A chapter counts once 12 or more items are 'true' or 'new'; the analytics event is sent
        // on every passing call, not just the first.
        if(SavesManager.getI.getNumCollectedPuzzleItems(1) >= 12)
        {
            UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter1");
            achievementUnlocked("Puzzle_Chapter_1_Complete");
        }
            
        if (SavesManager.getI.getNumCollectedPuzzleItems(2) >= 12)
        {
            UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter2");
            achievementUnlocked("Puzzle_Chapter_2_Complete");
        }
            
        if (SavesManager.getI.getNumCollectedPuzzleItems(3) >= 12)
        {
            UnityAnalyticsIntegration.CustomStringEvent("Puzzle_Complete", "ChapterNumber", "Chapter3");
            achievementUnlocked("Puzzle_Chapter_3_Complete");
        }
    }
    #endregion
    #region "To Boolean"

    

    /// <summary>
    /// Case-insensitive: 'True' and 'TRUE' give true, while 'false', 'yes' or '1' all give false.
    /// </summary>
    bool MyToBoolean(String value)
    {
        switch (value.ToLower())
        {
            case "true":
                return true;
            case "false":
                return false;
            default:
                return false;
        }
    }

    #endregion
}
