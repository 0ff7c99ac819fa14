/*
 * Screen settings panel. The arrow buttons step through Screen.resolutions, a toggle flips
 * windowed mode, and save writes the choice to SettingsManager and calls resetResolution. Pending
 * choices live in the new fields and committed ones in the current fields. checkResolution
 * refreshes the label, toggle graphic and arrow visibility from them. Closing deactivates the
 * panel and raises toClose_evnt.
 */
using UnityEngine;
using System;

public class UI_ScreenMenu : MonoBehaviour
{

		public event Action<UI_ScreenMenu> toClose_evnt;

		public tk2dTextMesh resolutionText;
		
		public tk2dUIItem resolutionRightButton;
		public tk2dUIItem resolutionLeftButton;
		
		public tk2dUIItem windowedBtn;
		
		public tk2dUIItem saveBtn;
		public tk2dUIItem closeBtn;
		
		private Resolution currentResolution;
		private Resolution newResolution;
		
		/// <summary>
		/// -1 means not found yet. The current ID is looked up once, and the new ID is reset to it
		/// on every enable.
		/// </summary>
		private int currentResolutionID = -1;
		private int newResolutionID = -1;
		
		private bool isWindowed;
		private bool isWindowedNew;
		
		// Use this for initialization
		void Start ()
		{
				resolutionRightButton.OnUp += onRightResolutionButtonClicked;
				resolutionLeftButton.OnUp += onLeftResolutionButtonClicked;
		
				windowedBtn.OnUp += onWindowedSwitch;
		
				saveBtn.OnUp += save;
				closeBtn.OnUp += close;
			
		}
	
		void OnEnable ()
		{
				// Drops any unsaved resolution step so reopening shows the committed one.
				newResolutionID = -1;

				isWindowed = SettingsManager.getI.isWindowed;
				isWindowedNew = isWindowed;
				checkResolution ();
		}
	
		private void checkResolution ()
		{
				isWindowed = SettingsManager.getI.isWindowed;
				// Both branches end up showing isWindowedNew, since the else branch runs only when
				// it equals isWindowed.
				if (isWindowedNew != isWindowed) {
						windowedBtn.renderer.enabled = isWindowedNew;
				} else {
						windowedBtn.renderer.enabled = isWindowed;
				}
			
				Resolution[] resolutions = Screen.resolutions;
			
				// Finds the entry matching the window size, and the last match wins. If nothing
				// matches, the ID stays -1 and Screen.currentResolution is used.
				if (currentResolutionID == -1) {
						currentResolution = Screen.currentResolution;
					
						for (int i=0; i<resolutions.Length; i++) {
								if (resolutions [i].height == Screen.height && resolutions [i].width == Screen.width) {
										currentResolutionID = i;
										currentResolution = resolutions [i];
								}
						}
				}
				if (newResolutionID == -1) {
						newResolutionID = currentResolutionID;
						newResolution = currentResolution;
				} else {
						newResolution = Screen.resolutions [newResolutionID];
				}
				resolutionText.text = newResolution.width + " x " + newResolution.height;
				resolutionText.Commit ();
		
				// Arrows hide at the ends, e.g. with 5 resolutions ID 0 hides left and ID 4 hides
				// right, which keeps the stepped ID inside the array.
				resolutionLeftButton.gameObject.SetActive (newResolutionID > 0);
				resolutionRightButton.gameObject.SetActive (newResolutionID < resolutions.Length - 1);
			
		}

		private void onRightResolutionButtonClicked ()
		{
				newResolutionID++;
				checkResolution ();
		}
	
		private void onLeftResolutionButtonClicked ()
		{
				newResolutionID--;
				checkResolution ();
		}
	
		private void onWindowedSwitch ()
		{
				isWindowedNew = !isWindowedNew;
				if (isWindowedNew) {
						windowedBtn.renderer.enabled = true;
				} else {
						windowedBtn.renderer.enabled = false;
				}
		}

		private void save ()
		{

				// Sizes are stored as strings; resetResolution is called after all three settings
				// are set.
				SettingsManager.getI.resolutionWidth = newResolution.width.ToString ();
				SettingsManager.getI.resolutionHeight = newResolution.height.ToString ();
				SettingsManager.getI.isWindowed = isWindowedNew;
				SettingsManager.getI.resetResolution ();

				currentResolutionID = newResolutionID;
				isWindowed = isWindowedNew;

				currentResolution = newResolution;

		}

		private void close ()
		{
				gameObject.SetActive (false);
				if (toClose_evnt != null) {	
						toClose_evnt.Invoke (this);
				}
		}
}
