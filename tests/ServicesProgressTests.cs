/*
 * Exercises SavesManager, SkinsManager, AchievementsManager and SettingsManager through their
 * public calls and reads back what they wrote. A fresh "new SavesManager ()" (or settings or
 * achievements manager) reloads from disk, which shows that a change persists across runs. level
 * and room read one attribute of a level or room node as its raw string, and xml reparses text so
 * two files compare by content.
 */
using System.IO;
using System.Xml;
using Steamworks;
using UnityEngine;
using Xunit;

// Saves, skins, achievements and preferences, through the game's own service classes.
public class ServicesProgressTests : GameTest
{
	static string level (int chapter_in, int level_in, string attribute_in) {
		return SavesManager.getI.getLevelSaves (chapter_in, level_in).Attributes [attribute_in].Value;
	}

	static string room (SavesManager saves_in, int chapter_in) {
		return saves_in.getRoomSaves (chapter_in).Attributes ["is_available"].Value;
	}

	static string xml (string text_in) {
		var doc = new XmlDocument ();
		// XmlDocument drops insignificant whitespace by default, so layout differences between the
		// template and the written file do not fail the comparison.
		doc.LoadXml (text_in);
		return doc.OuterXml;
	}

	[Fact]
	public void levelResultsKeepBestStarsAndUnlockLevelsBonusAndChapters () {
		var saves = SavesManager.getI;
		// Chapter 0 level 3 keeps "0" stars and leaves room 1 closed. Level 4 with 2 stars stores
		// them and opens room 1.
		saves.saveLevelResults (0, 3, 3, false);
		Assert.Equal ("0", level (0, 3, "stars"));
		Assert.Equal ("false", room (saves, 1));
		saves.saveLevelResults (0, 4, 2, false);
		Assert.Equal ("2", level (0, 4, "stars"));
		Assert.Equal ("true", room (saves, 1));
		// Pieces on levels 1..12 open the bonus levels at the 12th; 2 + 3 * 20 stars open room 2 (60).
		for (var n = 1; n <= 20; n++) {
			saves.saveLevelResults (1, n, 3, n <= 12);
			// Level 26 opens from the 12th level saved with a piece onward. Room 2 opens only at
			// the 20th level.
			Assert.Equal (n >= 12 ? "true" : "false", level (1, 26, "is_available"));
			Assert.Equal (n >= 20 ? "true" : "false", room (saves, 2));
		}
		// After 20 levels, level 21 (the next one) and bonus level 30 are open, but level 22 is
		// not.
		Assert.Equal ("true", level (1, 30, "is_available"));
		Assert.Equal ("true", level (1, 21, "is_available"));
		Assert.Equal ("false", level (1, 22, "is_available"));
		// Replaying level 1 with 1 star keeps the best, 3. The piece is marked "new", and the
		// chapter counts 12 new pieces.
		saves.saveLevelResults (1, 1, 1, true);
		Assert.Equal ("3", level (1, 1, "stars"));
		Assert.Equal ("new", level (1, 1, "puzzle_taked"));
		Assert.Equal (12, saves.getNewCollectedPuzzleItemsNum (1));
		var nextRun = new SavesManager ();
		Assert.Equal ("true", room (nextRun, 2));
		Assert.Equal ("3", nextRun.getLevelSaves (1, 1).Attributes ["stars"].Value);
	}

	[Fact]
	public void firstRunWritesFilesFromTemplatesAndRemoveSavesKeepsPrefs () {
		// A first run has no saves.xml. Loading creates it and the other two files as copies of
		// their templates, starting in chapter 0.
		Assert.False (File.Exists (file ("saves.xml")));
		var saves = SavesManager.getI;
		Assert.Equal (0, saves.getCurrentChapter ());
		foreach (var (name, template) in new[] { ("saves.xml", "saves_template"), ("prefs.xml", "system_preferences"), ("achievements.xml", "achievements_template") }) {
			Assert.Equal (xml (((TextAsset)Resources.Load (template, typeof(TextAsset))).text), xml (File.ReadAllText (file (name))));
		}
		saves.setCurrentChapter (2);
		saves.setMusic (false);
		saves.saveLevelResults (1, 1, 3, true);
		// removeSaves resets chapter and level results on disk, but the music preference stays
		// off.
		saves.removeSaves ();
		var nextRun = new SavesManager ();
		Assert.Equal (0, nextRun.getCurrentChapter ());
		Assert.Equal ("0", nextRun.getLevelSaves (1, 1).Attributes ["stars"].Value);
		Assert.False (nextRun.getMusic ());
	}

	[Fact]
	public void skinsUnlockByStarsChapterPiecesAndLevel () {
		var saves = SavesManager.getI;
		var skins = SkinsManager.getI;
		for (var n = 1; n <= 9; n++) {
			saves.saveLevelResults (1, n, 3, true);
		}
		// Nine three-star levels with pieces unlock nothing. The tenth makes the (1, 9) check
		// return "bomg", and the (1, 10) check returns "hero".
		Assert.Equal ("", skins.checkIfUnlockedSkin (1, 9));
		saves.saveLevelResults (1, 10, 3, true);
		Assert.Equal ("bomg", skins.checkIfUnlockedSkin (1, 9));
		Assert.Equal ("hero", skins.checkIfUnlockedSkin (1, 10));
		// Levels 11 and 12 with pieces but 0 stars unlock "pirate" for chapter 1, and nothing for
		// chapter 2.
		saves.saveLevelResults (1, 11, 0, true);
		saves.saveLevelResults (1, 12, 0, true);
		Assert.Equal ("", skins.checkIfUnlockedSkin (2, 12));
		Assert.Equal ("pirate", skins.checkIfUnlockedSkin (1, 12));
		var onDisk = new SavesManager ().getSkinsConfig ();
		foreach (var (name, open) in new[] { ("bomg", "true"), ("hero", "true"), ("pirate", "true"), ("knight", "false") }) {
			// Read back from disk, the three unlocked skins are available and "knight" is not.
			Assert.Equal (open, onDisk.SelectSingleNode ("skin[@name='" + name + "']/@is_available").Value);
		}
	}

	[Fact]
	public void achievementsCountMastersAndNeedSteam () {
		SteamUserStats.achievements.Clear ();
		var achievements = AchievementsManager.instance;
		// Without Steam, an unlock does not mark the achievement complete locally. Ten different
		// "_1_Times" counters complete Master_Of_Disaster_1, but not _2, and nothing reaches
		// Steam.
		achievements.achievementUnlocked ("Snake_Bob");
		foreach (var id in new[] { "Frog", "Lizzard", "Worm", "Spider", "Crocodile", "Crab", "Fall", "Fire", "Water", "Trap" }) {
			achievements.CounterToAchievements (id + "_1_Times");
		}
		Assert.False (achievements.localAchievementComplete ("Snake_Bob"));
		Assert.True (achievements.localAchievementComplete ("Master_Of_Disaster_1"));
		Assert.False (achievements.localAchievementComplete ("Master_Of_Disaster_2"));
		Assert.Empty (SteamUserStats.achievements);
		// A new start signed in to Steam.
		Object.DestroyImmediate (GameObject.Find ("SteamManager"));
		SteamAPI.initSucceeds = true;
		// With Steam up, one more counter kind follows. Ghosts_30_Times completes only on the 30th
		// count, which is stored as "30".
		achievements.CounterToAchievements ("Sand_1_Times");
		for (var i = 0; i < 29; i++) {
			achievements.ToCountToAchievements ("Ghosts_30_Times");
		}
		Assert.False (achievements.localAchievementComplete ("Ghosts_30_Times"));
		achievements.ToCountToAchievements ("Ghosts_30_Times");
		Assert.Equal ("30", achievements.localAchievementCount ("Ghosts_30_Times"));
		achievements.achievementUnlocked ("Snake_Bob");
		Assert.True (new AchievementsManager ().localAchievementComplete ("Snake_Bob"));
		// Once Steam is available, Master_Of_Disaster_1, earned earlier, is reported along with
		// the achievements reached after it.
		Assert.Equal (new[] { "Ghosts_30_Times", "Master_Of_Disaster_1", "Master_Of_Disaster_2", "Snake_Bob" }, new System.Collections.Generic.SortedSet<string> (SteamUserStats.achievements.Keys));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void preferencesSurviveChangesThroughBothManagers () {
		var saves = SavesManager.getI;
		var settings = SettingsManager.getI;
		Assert.False (saves.getLangIsChoosedByUser ());
		settings.isWindowed = true;
		settings.resetResolution ();
		// In windowed mode with no saved size, the first reset gives 1920x1080, not full screen.
		Assert.Equal ((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
		saves.setCurrentLang ("de", true);
		saves.setMusic (false);
		settings.resolutionWidth = "1280";
		settings.resolutionHeight = "720";
		saves.setSounds (false);
		settings.resetResolution ();
		Assert.Equal ((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
		// A saved mode the display does not offer: the last mode, and the saved size goes back to "0".
		settings.resolutionWidth = "1000";
		settings.resetResolution ();
		// After the fallback, the saved width and height read back as "0" in the reloaded
		// settings.
		Assert.Equal ((1920, 1080), (Screen.width, Screen.height));
		saves.setChapterReview ("chapter_3", true);
		// setFalseAllChapterReview clears a chapter review flag that was set just before.
		saves.setFalseAllChapterReview ();
		Assert.False (saves.getChapterReview ("chapter_3"));
		var nextSaves = new SavesManager ();
		var nextSettings = new SettingsManager ();
		Assert.Equal (("de", true, false, false), (nextSaves.getCurrentLang (), nextSaves.getLangIsChoosedByUser (), nextSaves.getMusic (), nextSaves.getSounds ()));
		Assert.Equal (("0", "0", true), (nextSettings.resolutionWidth, nextSettings.resolutionHeight, nextSettings.isWindowed));
	}
}
