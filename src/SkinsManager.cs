/*
 * Unlocks skins whose conditions are met and reports one of them. checkIfUnlockedSkin walks the
 * skins config from SavesManager and tests each still-locked skin against the player's star total,
 * the puzzle items of the given chapter, or the given level. It unlocks each match through
 * SavesManager and returns the name of the last one unlocked in config order, or an empty string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class SkinsManager
{
    static private SkinsManager mgr = new SkinsManager();

    static public SkinsManager getI
    {
        get { return mgr; }
    }

    //----------------------------- check skins -----------------------------

    static Dictionary<string, int> en;
    public string checkIfUnlockedSkin(int chapterNum, int levelNum)
    {
        /* ---------------------- REMARK ---------------------- \\
        * проверяет в конфиге есть ли не разблокированные скины \\
        * проверяет не подходят ли они под условия разблокировки\\
        * разблокирует все подходящие скины, если это условие   \\
        * пустая строка - скинов не найдено, если не пустая, то  \\
        * возвращает имя самого нового подходящего скина        \\
        * -------------------- REMARK END -------------------- */

        XmlNodeList skins = SavesManager.getI.getSkinsConfig().ChildNodes;

        // Both counts are read once, before any skin is unlocked in the loop.
        int numOfStars = SavesManager.getI.getNumOfCollectedStars();
        int numOfPuzzles = SavesManager.getI.getNumCollectedPuzzleItems(chapterNum);

        ArrayList newSkins = new ArrayList();

        for (int i = 0; i < skins.Count; i++)
        {
            XmlNode skin = skins[i];

            // Only the exact string "false" counts as locked; any other value skips the skin, as
            // does an unknown need_type.
            if (skin.Attributes["is_available"].Value == "false") // если скин ещё не разблокирован
            {
                switch (skin.Attributes["need_type"].Value)
                {
                    case "star":
                        if (Convert.ToInt32(skin.Attributes["num_items_for_unlock"].Value) <= numOfStars)
                        {
                            SavesManager.getI.unlockSkinByData(skin);
                            newSkins.Add(skin.Attributes["name"].Value);
                        }
                        break;
                    case "puzzle":
                        // Puzzle skins need both enough puzzle items and a need_chapter equal to
                        // the current chapter; with 5 items in chapter 2, a skin needing 4 in
                        // chapter 2 unlocks but one needing 4 in chapter 1 does not.
                        if (Convert.ToInt32(skin.Attributes["num_items_for_unlock"].Value) <= numOfPuzzles &&
                            Convert.ToInt32(skin.Attributes["need_chapter"].Value) == chapterNum)
                        {
                            SavesManager.getI.unlockSkinByData(skin);
                            newSkins.Add(skin.Attributes["name"].Value);
                        }
                        break;
                    case "level":
                        if (Convert.ToInt32(skin.Attributes["need_level"].Value) == levelNum &&
                            Convert.ToInt32(skin.Attributes["need_chapter"].Value) == chapterNum)
                        {
                            SavesManager.getI.unlockSkinByData(skin);
                            newSkins.Add(skin.Attributes["name"].Value);
                        }
                        break;
                }
            }
        }

        string returnVal = string.Empty;
        if (newSkins.Count != 0)
        {
            // Example: if a star skin and then a level skin both unlock, the level skin's name is
            // returned, since it was added last.
            returnVal = newSkins[newSkins.Count - 1].ToString();
        }

        return returnVal;
    }
}
