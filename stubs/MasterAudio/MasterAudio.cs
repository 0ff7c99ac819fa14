// Stand-in for Master Audio (not served by any registry): plays no sound; it keeps the events received and the playlist state so they can be read back.
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
	public enum CustomEventReceiveMode { Always }

	static readonly HashSet<string> customEvents = new HashSet<string>();

	public static void CreateCustomEvent(string customEventName, CustomEventReceiveMode eventReceiveMode, float distanceThreshold, bool errorOnDuplicate)
	{
		if (!customEvents.Add(customEventName) && errorOnDuplicate) Debug.LogError("Custom event '" + customEventName + "' already exists.");
	}

	public static void DeleteCustomEvent(string customEventName) { customEvents.Remove(customEventName); }

	public static void StopAllOfSound(string sType) { }
}

public class EventSounds : MonoBehaviour
{
	public List<string> receivedEvents = new List<string>();

	// On a playlist object the game's music events drive the playlist: "music_pause"/"music_resume"
	// pause and resume it, "fadein"/"fadeout" change nothing here, any other name starts that track.
	public void ReceiveEvent(string customEventName, Vector3 originPoint)
	{
		receivedEvents.Add(customEventName);
		PlaylistController playlist = GetComponent<PlaylistController>();
		if (playlist == null) return;
		if (customEventName == "music_pause") playlist.isPaused = true;
		else if (customEventName == "music_resume") playlist.isPaused = false;
		else if (customEventName != "fadein" && customEventName != "fadeout")
		{
			playlist.currentSong = customEventName;
			playlist.isPaused = false;
		}
	}
}

public class PlaylistController : MonoBehaviour
{
	public bool ControllerIsReady => true;
	public string currentSong;
	public bool isPaused;
}
