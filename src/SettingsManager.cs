/*
 * Reads and writes display preferences (resolution and windowed mode) as nodes of the prefs XML
 * document held by SavesManager, rewriting prefs.xml on every property set, and applies them to
 * the screen in resetResolution. getI returns whichever instance was constructed last, since the
 * constructor overwrites the static field.
 */
using UnityEngine;
using System;
using System.Xml;
using System.IO;

public class SettingsManager : MonoBehaviour
{
    static private SettingsManager mgr = new SettingsManager();

    static public SettingsManager getI
    {
        get { return mgr; }
    }

    public SettingsManager()
    {
        mgr = this;
    }
    
    // prefs

    private XmlDocument _prefs = null;

    /// <summary>
    /// Returns SavesManager's document: prefs.xml has that one owner, so a change made through
    /// either manager is kept when the other one saves.
    /// </summary>
    public XmlDocument prefs
    {
        get
        {
            return SavesManager.getI.prefs;
        }
    }

    /// <summary>
    /// Rewrites the whole document; File.Delete does nothing when the file is absent, so the first
    /// save also works.
    /// </summary>
    public void save()
    {
        File.Delete(Application.persistentDataPath + "/prefs.xml");
        prefs.Save(Application.persistentDataPath + "/prefs.xml");
    }

    private string _resolutionWidth;
    public string resolutionWidth
    {
        get
        {
            // Each read goes back to the XML node, so the backing field only mirrors the last
            // value read or set; a missing node makes SelectSingleNode return null and this line
            // throw.
            _resolutionWidth = prefs.SelectSingleNode("//prefs/resol_w").InnerText;
            return _resolutionWidth;
        }
        set
        {
            prefs.SelectSingleNode("//prefs/resol_w").InnerText = value;
            _resolutionWidth = value;
            save();
        }
    }

    private string _resolutionHeight;
    public string resolutionHeight
    {
        get
        {
            _resolutionHeight = prefs.SelectSingleNode("//prefs/resol_h").InnerText;
            return _resolutionHeight;
        }
        set
        {
            prefs.SelectSingleNode("//prefs/resol_h").InnerText = value;
            _resolutionHeight = value;
            save();
        }
    }

    private bool _isWindowed;
    public bool isWindowed
    {
        get
        {
            _isWindowed = Convert.ToBoolean(prefs.SelectSingleNode("//prefs/windowed").InnerText);
            return _isWindowed;
        }
        set
        {
            // bool.ToString writes "True" or "False", which Convert.ToBoolean in the getter parses
            // back.
            prefs.SelectSingleNode( "//prefs/windowed" ).InnerText = value.ToString();
            _isWindowed = value;
            save();
        }
    }

    public void resetResolution()
    {
        // A stored width of "0" means no saved choice, so the last entry of Screen.resolutions is
        // used; fullscreen is the inverse of isWindowed.
        if (getI.resolutionWidth != "0")
        {
            int width = Convert.ToInt32(getI.resolutionWidth);
            int height = Convert.ToInt32(getI.resolutionHeight);

            Resolution[] resolutions = Screen.resolutions;

            int checkResolutionAvail = -1;
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i].width == width && resolutions[i].height == height)
                {
                    checkResolutionAvail = i;
                    break;
                }
            }

            // A saved size is applied only if Screen.resolutions has an exact width and height
            // match.
            if (checkResolutionAvail != -1)
            {
                Screen.SetResolution(width, height, !getI.isWindowed);
            }
            else
            {
                Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, !getI.isWindowed);

                // Resetting both values to "0" sends later calls straight to the fallback branch;
                // each setter saves, so this writes prefs.xml twice.
                getI.resolutionWidth = "0";
                getI.resolutionHeight = "0";
            }
        }
        else
        {
            Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, !getI.isWindowed);
        }
    }

    public void loadSaves()
    {
        _prefs = new XmlDocument();
        _prefs.XmlResolver = null;

        if (File.Exists(Application.persistentDataPath + "/prefs.xml"))
        {
            _prefs.Load(Application.persistentDataPath + "/prefs.xml");
        }
        else
        {
            // With no prefs.xml yet, the bundled system_preferences text is parsed into the shared
            // document, which save() then writes out.
            TextAsset prefsFile = (TextAsset)Resources.Load("system_preferences", typeof(TextAsset));
            prefs.LoadXml(prefsFile.text);
        }

        save();
    }
}
