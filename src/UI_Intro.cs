/*
 * Intro scene controller. It picks the UI language, applies it, then moves to the main menu when
 * the Spine intro animation ends or any key is pressed. The language comes from the user's saved
 * choice. If the user has none, it comes from the system language, falling back to en. Leaving
 * adds a restart layer and calls GlobalScenesManager.toMainMenu one second later.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class UI_Intro : MonoBehaviour
{
		private bool isWillOutNow;
		static Dictionary<string,int> el;

		private void Start ()
		{
		string lang = "en";
		if (!SavesManager.getI.getLangIsChoosedByUser ()) {
						// Maps Unity system language names to locale codes. All three Chinese
						// variants give zh-CHS and Portuguese gives pt-BR. Unmatched languages
						// keep en.
						switch (Application.systemLanguage.ToString ()) {
				
						case "Russian":
								lang = "ru";
								break;
				
						case "Spanish":
								lang = "es";
								break;
								
						case "German":
								lang = "de";
								break;
				
						case "French":
								lang = "fr";
								break;
								
						case "Portuguese":
								lang = "pt-BR";
								break;
								
						case "Chinese":
								lang = "zh-CHS";
								break;
								
						case "ChineseSimplified":
								lang = "zh-CHS";
								break;
								
						case "ChineseTraditional":
								lang = "zh-CHS";
								break;
								
						case "Italian":
								lang = "it";
								break;
								
						case "Dutch":
								lang = "nl";
								break;
								
						case "Polish":
								lang = "pl";
								break;
								
						case "Swedish":
								lang = "sv";
								break;
								
						case "Czech":
								lang = "cs";
								break;
								
						case "Ukrainian":
								lang = "uk";
								break;
								
						case "SerboCroatian":
								lang = "hr";
								break;
								
						case "Turkish":
								lang = "tr";
								break;
								
						case "Slovak":
								lang = "sk";
								break;
								
						case "Arabic":
								lang = "ar";
								break;
								
						case "Japanese":
								lang = "ja";
								break;
								
						case "Lithuanian":
								lang = "lt";
								break;
								
						case "Hebrew":
								lang = "he";
								break;
								
						case "Korean":
								lang = "ko-KR";
								break;
								
						case "Slovenian":
								lang = "sl";
								break;
				}
		
		} else {
						lang = SavesManager.getI.getCurrentLang ();
				}
		

		try{
			// Wrapped so an exception while saving does not stop the language change below.
			SavesManager.getI.setCurrentLang (lang, false);
		}catch{}

		LanguageManager.Instance.ChangeLanguage (lang);

				// startLoadMainMenu runs when an animation track ends.
				GetComponent<SkeletonAnimation>().state.End += startLoadMainMenu;
				SettingsManager.getI.resetResolution();
		}

		private void Update ()
		{
				// isWillOutNow keeps repeated key presses from scheduling the exit more than once.
				if (Input.anyKeyDown && !isWillOutNow) {
						// Called directly with no animation state and track index -1.
						startLoadMainMenu (null, -1);
				}
		}

		private void startLoadMainMenu (Spine.AnimationState state, int trackIndex)
		{
				// Unsubscribing keeps a later animation end from starting a second exit after a
				// key press already began one.
				GetComponent<SkeletonAnimation>().state.End -= startLoadMainMenu;
				isWillOutNow = true;
				RestartLayer.add (false, true);
				Invoke ("loadMainMenu", 1.0f);
		}

		private void loadMainMenu ()
		{
				GlobalScenesManager.instance.toMainMenu(this);
		}
	}
