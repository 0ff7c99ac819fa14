/*
 * Turns the yes and no button releases into toYes_evnt and toNo_evnt, each passing the prompt
 * itself. Presses are ignored until the owner sets isEnabled, and an event with no subscribers is
 * not raised.
 */
using System;
using UnityEngine;

	public class UI_NewGame : MonoBehaviour 
	{
		public tk2dUIItem yesButton;
		public tk2dUIItem noButton;
		[HideInInspector]    public bool isEnabled;
    
        public event System.Action<UI_NewGame> toYes_evnt;		public event System.Action<UI_NewGame> toNo_evnt;	

		void Start () {
			yesButton.OnUp += yesOnUp;
			noButton.OnUp += noOnUp;
		}
        void noOnUp()
        {
            if (isEnabled==false)
                return;
            if (toNo_evnt != null)
                toNo_evnt(this);
        }
        void yesOnUp()
        {
            if (isEnabled == false)
                return;
            if (toYes_evnt != null)
                toYes_evnt(this);
        }
	}
