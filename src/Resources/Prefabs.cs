/*
 * Builds in code the objects the game's scripts load by Resources path. Each method marked
 * ResourcePath returns a new object for the path in its attribute: mostly a GameObject tree, and
 * in two cases a named PhysicsMaterial2D. The helpers go, put, hidden, button, levelObject and
 * trigger create a named child with given components, deactivate an object, or add the pieces
 * every button, level object or trigger carries. Builders store children in the fields their
 * scripts read and give the rest the names those scripts look up.
 */
using System;
using UnityEngine;

/// <summary>
/// The prefabs the scripts load by Resources path, built as plain objects: the components and named
/// children the scripts look up, with their fields set; the art is blank.
/// </summary>
static class Prefabs
{
	/// <summary>
	/// Components are attached before the object is parented, the reverse of Scenes.add. With none
	/// given only the Transform exists, and a null parent leaves the object at the root.
	/// </summary>
	static GameObject go(string name, GameObject parent = null, params Type[] components)
	{
		GameObject g = new GameObject(name);
		foreach (Type t in components) g.AddComponent(t);
		if (parent != null) g.transform.parent = parent.transform;
		return g;
	}

	/// <summary>
	/// Returns the component, not the object, so a field of type T can take the child directly.
	/// </summary>
	static T put<T>(GameObject parent, string name) where T : Component
	{
		return go(name, parent, typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// Returns the object it deactivated so calls can nest. Children added to it afterwards sit in
	/// an inactive tree.
	/// </summary>
	static GameObject hidden(GameObject g)
	{
		g.SetActive(false);
		return g;
	}

	static tk2dUIItem button(GameObject parent, string name, string sprite = null)
	{
		// buttonName is the sprite argument when one is given, else the object name. For example,
		// button(g, "right_btn", "btn_back") gives "btn_back", and button(g, "close_btn") gives
		// "close_btn".
		GameObject g = go(name, parent, typeof(tk2dUIItem), typeof(BoxCollider), typeof(tk2dSprite), typeof(UI_Button));
		g.GetComponent<UI_Button>().buttonName = sprite ?? name;
		return g.GetComponent<tk2dUIItem>();
	}

	// Every LevelObject reads its LevelItem; some remove their own events by index on destroy, so those slots exist.
	static GameObject levelObject(string name, GameObject parent, Type type, int ownEvents = 0)
	{
		GameObject g = go(name, parent, type, typeof(LevelItem));
		LevelItem item = g.GetComponent<LevelItem>();
		// With the default of 0 both arrays are empty. Otherwise every ownEvents entry becomes ""
		// rather than null, and every ownEventsEnable entry is false.
		item.ownEvents = new string[ownEvents];
		Array.Fill(item.ownEvents, "");
		item.ownEventsEnable = new bool[ownEvents];
		return g;
	}

	static void trigger(GameObject colliders)
	{
		go("trigger", colliders, typeof(CircleCollider2D), typeof(ColliderExtension)).GetComponent<CircleCollider2D>().isTrigger = true;
	}

	//---- UI ----//

	[ResourcePath("prefabs/UI/loading_layer")]
	static GameObject loadingLayer() { return go("loading_layer", null, typeof(RestartLayer), typeof(SkeletonAnimation)); }

	/// <summary>
	/// Same RestartLayer as loading_layer, but with a tk2dSprite in place of the SkeletonAnimation.
	/// </summary>
	[ResourcePath("prefabs/UI/restart_layer")]
	static GameObject restartLayer() { return go("restart_layer", null, typeof(RestartLayer), typeof(tk2dSprite)); }

	[ResourcePath("prefabs/UI/overlay")]
	static GameObject overlay() { return go("overlay", null, typeof(UI_Overlay), typeof(tk2dSprite), typeof(BoxCollider)); }

	[ResourcePath("prefabs/UI/LockedMessage")]
	static GameObject lockedMessage()
	{
		GameObject g = go("LockedMessage", null, typeof(UI_LockedMessage), typeof(Animator));
		UI_LockedMessage m = g.GetComponent<UI_LockedMessage>();
		m.okBtn = button(g, "ok_btn");
		// The four locked panels start inactive. hidden runs before their children are added, so
		// those children are inactive in the hierarchy from the start.
		m.lockedLevels = hidden(go("locked_levels", g));
		go("second_need", m.lockedLevels, typeof(tk2dTextMesh));
		m.lockedSkin = hidden(go("locked_skin", g));
		m.lockedChapter = hidden(go("locked_chapter", g));
		put<tk2dTextMesh>(go("first_need", m.lockedChapter, typeof(tk2dTextMesh)), "num_text");
		m.lockedComingChapter = hidden(go("locked_coming_chapter", g));
		return g;
	}

	// Page dots are copied under "pointer", so UI_ShopPointer finds the shop two levels up.
	[ResourcePath("prefabs/UI/Shop")]
	static GameObject shop()
	{
		GameObject g = go("Shop", null, typeof(UI_Shop), typeof(Animator));
		UI_Shop s = g.GetComponent<UI_Shop>();
		s.closeButton = button(g, "close_btn");
		// Both arrows take the "btn_back" sprite name while their objects keep their own names.
		s.rightBtn = button(g, "right_btn", "btn_back");
		s.leftBtn = button(g, "left_btn", "btn_back");
		s.starsTxt = put<tk2dTextMesh>(g, "stars_txt");
		s.bob = put<SkeletonAnimation>(g, "doll");
		s.curtain = put<SkeletonAnimation>(g, "curtain");
		s.skinsContainer = go("skins_container", g);
		s.pointer = put<UI_ChooseRooms_Pointer>(g, "pointer");
		// pagePoints is the pointer object itself, so whatever is placed under pagePoints is a
		// child of pointer.
		s.pagePoints = s.pointer.gameObject;
		// The template dot starts inactive and carries UI_ShopPointer along with the button
		// pieces; it is stored as pointer.point.
		s.pointer.point = hidden(go("point", s.pagePoints, typeof(UI_ShopPointer), typeof(tk2dUIItem), typeof(BoxCollider), typeof(tk2dSprite)));
		s.swipeCollider = go("swipe_collider", g, typeof(tk2dUIItem), typeof(BoxCollider)).GetComponent<tk2dUIItem>();

		GameObject about = hidden(go("about_skin", g, typeof(UI_About_Skin)));
		UI_About_Skin a = s.aboutSkin = about.GetComponent<UI_About_Skin>();
		a.closeButton = button(about, "close_btn");
		a.needItemDescription = hidden(go("need_item_description", about));
		a.itemIcon = put<tk2dSprite>(a.needItemDescription, "icon");
		a.numOfNeedItemsText = put<tk2dTextMesh>(a.needItemDescription, "num_txt");
		a.descriptionUsual = hidden(go("description_usual", about, typeof(tk2dTextMesh)));
		a.chapterText = hidden(go("chapter_txt", about, typeof(tk2dTextMesh)));
		// chaperNumText takes the component, hence the GetComponent, while chapterText,
		// descriptionUsual and description store the GameObjects.
		a.chaperNumText = hidden(go("chapter_num_txt", about, typeof(tk2dTextMesh))).GetComponent<tk2dTextMesh>();
		a.description = hidden(go("description", about));
		return g;
	}

	[ResourcePath("prefabs/UI/Shop Skin")]
	static GameObject shopSkin()
	{
		GameObject g = go("Shop Skin", null, typeof(UI_ShopSkin), typeof(tk2dUIItem), typeof(BoxCollider));
		UI_ShopSkin s = g.GetComponent<UI_ShopSkin>();
		s.dollHead = put<tk2dSprite>(g, "doll_head");
		s.dollCover = put<tk2dSprite>(g, "doll_cover");
		s.headSkin = put<tk2dSprite>(g, "head");
		s.coverSkin = put<tk2dSprite>(g, "cover");
		s.selectedLayer = hidden(go("selected", g, typeof(tk2dSprite)));
		// Everything under locked stays inactive in the hierarchy until locked is activated; the
		// two description panels are also inactive themselves.
		s.lockedObj = hidden(go("locked", g));
		s.lockedIcon = put<tk2dSprite>(s.lockedObj, "icon");
		s.lockedNum = put<tk2dTextMesh>(s.lockedObj, "num_txt");
		s.levelDescription = hidden(go("level_description", s.lockedObj));
		// These text meshes are not stored in any field; only their names identify them.
		put<tk2dTextMesh>(s.levelDescription, "chapter_level_num_txt");
		s.chapterDescription = hidden(go("chapter_description", s.lockedObj));
		put<tk2dTextMesh>(s.chapterDescription, "num_txt");
		return g;
	}

	[ResourcePath("prefabs/UI/Shop Tutorial")]
	static GameObject shopTutorial()
	{
		GameObject g = go("Shop Tutorial");
		// The bubble sits one level down under bubble_container. It and the hint each get three
		// event slots.
		GameObject bubble = levelObject("bubble", go("bubble_container", g), typeof(LevelBubbleHint), 3);
		LevelBubbleHint b = bubble.GetComponent<LevelBubbleHint>();
		b.localizationKey = "hint_select_skin";
		// The chained assignment gives hideTime 0.5 and then gives showTime the same value.
		b.showTime = b.hideTime = 0.5f;
		put<tk2dSprite>(bubble, "graphics");
		put<tk2dTextMesh>(bubble, "hint_text");
		GameObject hint = levelObject("hint_select_skin", g, typeof(LevelHint), 3);
		hint.AddComponent<Animator>();
		put<SkeletonAnimation>(hint, "arrow");
		put<SkeletonAnimation>(hint, "mouse");
		put<tk2dSprite>(hint, "graphics");
		return g;
	}

	[ResourcePath("prefabs/UI/custom_shop_skin_descriptions/hero")]
	static GameObject heroDescription() { return go("hero", null, typeof(tk2dTextMesh)); }

	// No code subscribes the back and shop buttons: each names its private UI_Puzzle handler as its click message.
	[ResourcePath("prefabs/UI/Puzzle")]
	static GameObject puzzle()
	{
		GameObject g = go("Puzzle", null, typeof(UI_Puzzle));
		UI_Puzzle p = g.GetComponent<UI_Puzzle>();
		p.puzzleAnimations = new SkeletonAnimation[3];
		for (int i = 0; i < 3; i++)
			p.puzzleAnimations[i] = hidden(go("picture_" + (i + 1), g, typeof(SkeletonAnimation))).GetComponent<SkeletonAnimation>();
		GameObject pieces = go("puzzle", g);
		// Counts from 1, so the pieces are named fr_1 to fr_12.
		for (int i = 1; i <= 12; i++) go("fr_" + i, pieces, typeof(tk2dSprite));
		hidden(go("shop_overlay", g, typeof(tk2dSprite), typeof(BoxCollider)));
		foreach (string b in new[] { "back", "shop" })
		{
			tk2dUIItem item = button(g, b + "_btn");
			item.sendMessageTarget = g;
			// The prefix's first letter is capitalised: "back" gives "onBackBtnClicked" and "shop"
			// gives "onShopBtnClicked".
			item.SendMessageOnClickMethodName = "on" + char.ToUpper(b[0]) + b.Substring(1) + "BtnClicked";
		}
		return g;
	}

	[ResourcePath("prefabs/UI/choose_levels/choose_level_item")]
	static GameObject chooseLevelItem()
	{
		GameObject g = go("choose_level_item", null, typeof(UI_ChooseLevelsItem), typeof(tk2dSprite), typeof(tk2dUIItem), typeof(BoxCollider));
		UI_ChooseLevelsItem c = g.GetComponent<UI_ChooseLevelsItem>();
		c.levelNumTxt = put<tk2dTextMesh>(g, "level_num_txt");
		c.stars = put<tk2dSprite>(g, "stars");
		c.puzzle = put<tk2dSprite>(g, "puzzle");
		return g;
	}

	//---- LEVEL ----//

	[ResourcePath("prefabs/level/ant_flag")]
	static GameObject antFlag() { return go("ant_flag", null, typeof(tk2dSprite)); }

	[ResourcePath("prefabs/level/Bobofly Flag")]
	static GameObject boboflyFlag() { return go("Bobofly Flag", null, typeof(tk2dSprite)); }

	// Spawned by a hive: flies straight at the object named "bob".
	[ResourcePath("prefabs/level/wasp")]
	static GameObject wasp()
	{
		GameObject g = levelObject("wasp", null, typeof(LevelWasp), 1);
		SkeletonAnimation graphics = put<SkeletonAnimation>(g, "graphics");
		graphics.loop = true;
		// Setting the backing field bypasses the AnimationName setter, so no track starts now.
		// SkeletonAnimation.Reset reads _animationName and starts "fly" when it runs.
		graphics._animationName = "fly";
		return g;
	}

	[ResourcePath("prefabs/level/unique_objects/Fireball")]
	static GameObject fireball()
	{
		GameObject g = levelObject("Fireball", null, typeof(LevelDragonsFireball));
		g.AddComponent<Rigidbody2D>();
		trigger(go("colliders", g));
		put<SkeletonAnimation>(g, "graphics");
		hidden(go("graphics_2", g, typeof(SkeletonAnimation)));
		return g;
	}

	// Falls at a steady speed, as the stand-in physics has no gravity.
	[ResourcePath("prefabs/level/unique_objects/lava_object")]
	static GameObject lavaObject()
	{
		GameObject g = levelObject("lava_object", null, typeof(LevelLavaObject));
		g.AddComponent<Rigidbody2D>().velocity = new Vector2(0f, -5f);
		trigger(go("colliders", g));
		put<SkeletonAnimation>(g, "graphics");
		go("Particle System", g, typeof(ParticleSystem));
		return g;
	}

	//---- AUDIO, PHYSICS, FONTS ----//

	[ResourcePath("Audio/MasterAudio")]
	static GameObject masterAudio() { return go("MasterAudio", null, typeof(SoundsManager), typeof(MasterAudio)); }

	[ResourcePath("Audio/EventSounds")]
	static GameObject eventSounds() { return go("EventSounds", null, typeof(EventSounds)); }

	[ResourcePath("Audio/PlaylistController")]
	static GameObject playlistController() { return go("PlaylistController", null, typeof(GameMusicController_new), typeof(PlaylistController), typeof(EventSounds)); }

	[ResourcePath("physics/all")]
	static PhysicsMaterial2D physicsAll() { return new PhysicsMaterial2D { name = "all" }; }

	[ResourcePath("physics/movable_dynamic")]
	static PhysicsMaterial2D physicsMovableDynamic() { return new PhysicsMaterial2D { name = "movable_dynamic" }; }

	// One font per slot: 17 zh-CHS, 18 ja, 19 ko-KR, 20 he, 22 every other language.
	[ResourcePath("fonts/Langs Data No Stroke")]
	static GameObject langsData()
	{
		GameObject g = go("Langs Data No Stroke", null, typeof(LocalizationMultiTypeText));
		// This new array replaces the component's default one of the same length. All 23 slots,
		// used or not, get their own font object, font_0 to font_22, at the scene root.
		tk2dFontData[] fonts = g.GetComponent<LocalizationMultiTypeText>().fontsData = new tk2dFontData[23];
		for (int i = 0; i < fonts.Length; i++) fonts[i] = go("font_" + i, null, typeof(tk2dFontData)).GetComponent<tk2dFontData>();
		return g;
	}
}
