// Stand-in for the Smart Localization LanguageManager (not served by any registry): reads key=value language files from Resources/Localization/lang_<code>.txt.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
	public Action<LanguageManager> OnChangeLanguage;
	public string language = "en";
	public List<string> AvailableLanguages = new List<string>();
	Dictionary<string, string> texts = new Dictionary<string, string>();

	static LanguageManager instance;
	public static LanguageManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("LanguageManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<LanguageManager>();
				instance.AvailableLanguages = FindLanguages();
				instance.Load(instance.language);
			}
			return instance;
		}
	}

	static List<string> FindLanguages()
	{
		List<string> codes = new List<string>();
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization");
		if (Directory.Exists(dir))
			foreach (string file in Directory.GetFiles(dir, "lang_*.txt"))
				codes.Add(Path.GetFileNameWithoutExtension(file).Substring(5));
		codes.Sort(StringComparer.Ordinal);
		return codes;
	}

	bool Load(string code)
	{
		TextAsset asset = Resources.Load<TextAsset>("Localization/lang_" + code);
		if (asset == null) return false;
		texts.Clear();
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r');
		}
		language = code;
		return true;
	}

	public void ChangeLanguage(string languageName)
	{
		if (!Load(languageName))
		{
			Debug.LogError("LanguageManager: no language file for '" + languageName + "'");
			return;
		}
		if (OnChangeLanguage != null) OnChangeLanguage(this);
	}

	public string GetTextValue(string key)
	{
		string value;
		if (key == null) return "";
		return texts.TryGetValue(key, out value) ? value : key;
	}
}
