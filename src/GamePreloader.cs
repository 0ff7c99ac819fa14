/*
 * Toggles the reload_layer overlay and starts an asynchronous load of the scene named in
 * GlobalScenesManager.
 */
using UnityEngine;

public class GamePreloader : MonoBehaviour
{
		void Start ()
		{
				tk2dSystem.CurrentPlatform = "1x";
		
				if (GlobalScenesManager.instance.currentLevel.Contains ("Level")) {
						// For scenes whose name contains Level, the layer shows only on reload or
						// a black transition; for other scenes it always shows.
						GameObject.Find ("reload_layer").SetActive (GlobalScenesManager.instance.isReloaded || GlobalScenesManager.instance.isBlack);
				} else {
						GameObject.Find ("reload_layer").SetActive (true);
				}

				Application.LoadLevelAsync (GlobalScenesManager.instance.currentLevel);

				if (GameObject.Find ("PlaylistController")) {
						NotificationCenter.getI.postNotification ("will_change_scene", null);
			}
		}
}
