/*
 * Loads the levels_config XML resource once, on first access, and looks up level nodes by chapter
 * and level.
 */
using System.Xml;
using UnityEngine;


public class LevelsConfigManager
{
	
	private XmlDocument _levelsConfig;
	
	public LevelsConfigManager () {
		mgr = this;
	}
	
	private static LevelsConfigManager mgr = new LevelsConfigManager();
	
	public static LevelsConfigManager getI {
		get { return mgr; }
	}
	
	public XmlDocument levelsConfig {
		get {
			if(_levelsConfig == null)
				loadLevelsConfig();
			return _levelsConfig;
		}
	}
	
	private void loadLevelsConfig() {
		TextAsset levels_template = (TextAsset)Resources.Load("levels_config", typeof(TextAsset));
		_levelsConfig = new XmlDocument();
		_levelsConfig.LoadXml(levels_template.text);
	}
	
	/// <summary>
	/// Chapters are children of the document's second child, indexed from 0, while levels are
	/// 1-based: (1, 3) reads ChildNodes[1].ChildNodes[1].ChildNodes[2].
	/// </summary>
	public XmlNode getLevelConfig(int chapterNum, int levelNum) {
		return levelsConfig
			.ChildNodes[1]
			.ChildNodes[chapterNum]
			.ChildNodes[levelNum - 1];
	}
}
