/*
 * Credits screen wiring back, testers and localizators buttons. Each sub-panel opens with an
 * overlay, a sound and a show trigger. It closes through its own close event with a hide trigger.
 * Going back plays the restart layer and loads main_menu once that layer reports it is shown.
 */
using UnityEngine;
public class UI_Credits : MonoBehaviour
{
		public tk2dUIItem backButton, testersBtn, localizatorsBtn;
		public UI_Testers testers;
		public UI_Localizators localizators;
	
		private RestartLayer restartLayer;
		/// <summary>
		/// Creates the RestartLayer with add(true, false) and keeps it; toMainMenuClicked needs it,
		/// so Start calls this first.
		/// </summary>
		private void hideRestartLayer() {
				restartLayer = RestartLayer.add (true, false);
		}
		// Use this for initialization
		private void Start ()
		{
				hideRestartLayer ();
		
				backButton.OnUp += toMainMenuClicked;
			
				testersBtn.OnUp += showTesters;
				testers.toClose_evnt += hideTesters;
		
				localizatorsBtn.OnUp += showLocalizators;
				localizators.toClose_evnt += hideLocalizators;
		}
	
		private void toMainMenuClicked ()
		{
				// The scene load waits for the layer's shown event instead of happening at once.
				restartLayer.onShowed_evnt += toMainMenu;
				restartLayer.show ();
		}
	private void toMainMenu(RestartLayer layer){
		Application.LoadLevel("main_menu");
		}

		private void showTesters ()
		{
				testers.isEnabled = true;
				showOverlay ();
				testers.gameObject.SetActive (true);
				testers.GetComponent<Animator> ().SetTrigger ("show");
		}

		private void showLocalizators ()
		{
				localizators.isEnabled = true;
				showOverlay ();
				localizators.gameObject.SetActive (true);
				localizators.GetComponent<Animator> ().SetTrigger ("show");
		}

		private void hideTesters (UI_Testers Testers_in)
		{
				// Hiding leaves the object active and only fires the hide trigger; showing
				// reactivates it.
				testers.isEnabled = false;
				hideOverlay ();

				testers.GetComponent<Animator> ().SetTrigger ("hide");
		}
		private void hideLocalizators (UI_Localizators Localizators_in)
		{
				localizators.isEnabled = false;
				hideOverlay ();
			
				localizators.GetComponent<Animator> ().SetTrigger ("hide");
		}


		private void showOverlay ()
		{
				SoundsManager.getI ().callAction ("i_upper-window-appear");
				UI_Overlay.add ();
		}

		private void hideOverlay ()
		{
				SoundsManager.getI ().callAction ("i_upper-window-disappear");
				UI_Overlay.remove ();
		}
}
