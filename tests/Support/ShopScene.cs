using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The Shop and Puzzle scenes (issue 9), as their scene files hold them: the prefab's shop with haveOwnScene set,
// and the puzzle panel; plus what the shop tests read back.
public static class ShopScene
{
	public static void registerAll () {
		Engine.RegisterScene ("Shop", () => {
			var shop = (Object.Instantiate (Resources.Load ("prefabs/UI/Shop")) as GameObject).GetComponent<UI_Shop> ();
			shop.name = "Shop";
			shop.haveOwnScene = true;
		});
		Engine.RegisterScene ("Puzzle", () => Object.Instantiate (Resources.Load ("prefabs/UI/Puzzle")));
	}

	public static UI_Shop shop () {
		return GameObject.Find ("Shop").GetComponent<UI_Shop> ();
	}

	public static UI_ShopSkin cell (string name_in) {
		return shop ().skinsContainer.transform.Find (name_in).GetComponent<UI_ShopSkin> ();
	}

	// The cells' names in container order.
	public static string[] cells () {
		var names = new List<string> ();
		foreach (Transform t in shop ().skinsContainer.transform) {
			names.Add (t.name);
		}
		return names.ToArray ();
	}

	// Adds locked star skins to the saves, so the shop has more pages.
	public static void moreSkins (int count_in) {
		var skins = SavesManager.getI.getSkinsConfig ();
		for (var i = 1; i <= count_in; i++) {
			var skin = (XmlElement)skins.FirstChild.CloneNode (false);
			skin.SetAttribute ("name", "extra_" + i);
			skin.SetAttribute ("is_available", "false");
			skin.SetAttribute ("num_items_for_unlock", "200");
			skins.AppendChild (skin);
		}
		SavesManager.getI.save ();
	}

	public static string head (SkeletonAnimation bob_in) {
		return bob_in.skeleton.Data.FindSlot ("head").AttachmentName;
	}

	public static List<string> sounds () {
		return SoundsManager.getI ().eventSounds.receivedEvents;
	}

	public static string saved (string dataPath_in, string xpath_in) {
		var doc = new XmlDocument ();
		doc.Load (System.IO.Path.Combine (dataPath_in, "saves.xml"));
		return doc.SelectSingleNode (xpath_in).Value;
	}
}
