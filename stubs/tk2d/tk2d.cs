// Stand-in for 2D Toolkit (not served by any registry): stored sprite/text values and scriptable UI item events, no drawing.
using System;
using System.Reflection;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteDefinition current = new tk2dSpriteDefinition { name = "" };
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public tk2dSpriteDefinition CurrentSprite { get { return current; } }
	public void SetSprite(string spriteName) { current = new tk2dSpriteDefinition { name = spriteName }; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}

public class tk2dFontData : MonoBehaviour { }

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public tk2dFontData font { get; set; }
	public int NumTotalCharacters() { return text == null ? 0 : text.Length; }
	public void Commit() { }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public void Play(string name) { }
}

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }
}

public class tk2dCameraResolutionOverride
{
	public int height = -1;
	public float scale = 1;
}

public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera instance;
	public Vector2 forceResolution;
	public tk2dCameraResolutionOverride CurrentResolutionOverride { get; } = new tk2dCameraResolutionOverride();
	public Camera ScreenCamera { get { return camera; } }

	// The first live tk2dCamera; one is made (GameObject "tk2dCamera" with a Camera) when there is none.
	public static tk2dCamera Instance {
		get {
			if (instance == null) instance = FindObjectOfType<tk2dCamera>();
			if (instance == null) {
				GameObject go = new GameObject("tk2dCamera");
				go.AddComponent<Camera>();
				instance = go.AddComponent<tk2dCamera>();
			}
			return instance;
		}
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnUp, OnHoverOver;
	// Nothing here moves the pointer off an item.
	public event Action OnHoverOut { add { } remove { } }
	public event Action<tk2dUIItem> OnUpUIItem;
	// Set in a prefab: a method of the target's script called on click (the only wiring UI_Puzzle's buttons have).
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// Like a real touch: only an enabled item on an active object, whose collider (if any) is enabled.
	bool Live()
	{
		Collider c = GetComponent<Collider>();
		return enabled && gameObject.activeInHierarchy && (c == null || c.enabled);
	}

	public void SimulateDown() { if (Live() && OnDown != null) OnDown(); }

	public void SimulateUp()
	{
		if (!Live()) return;
		if (OnUp != null) OnUp();
		if (OnUpUIItem != null) OnUpUIItem(this);
		MonoBehaviour target = sendMessageTarget == null ? null : sendMessageTarget.GetComponent<MonoBehaviour>();
		if (target != null && SendMessageOnClickMethodName != "")
			target.GetType().GetMethod(SendMessageOnClickMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
	}

	public void SimulateClick() { SimulateDown(); SimulateUp(); }
	public void SimulateHoverOver() { if (Live() && OnHoverOver != null) OnHoverOver(); }
}
