/*
 * Reload loads the currently loaded scene again by its index.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour {
	void Reload() {
		Application.LoadLevel(Application.loadedLevel);
	}
}
