/*
 * A Spine decoration that can animate on a tap, on a notification, after a random delay, or with a
 * special animation when a star quest activates. Clickable instances start on "static_1" and step
 * through "click_1", "click_2", and so on, for as long as a matching animation exists,
 * re-subscribing the tap handler after each step. The Spine events "show_animation", "show_star"
 * and "hide_star" switch animations or post star notifications. With empty skins, every animation
 * name is prefixed with part of the current skin name.
 */
using UnityEngine;
using Spine;

public class LevelInteractiveAnimation : LevelObject {

	/// <summary>
	/// Indices into levelItem.ownEvents. The next three constants index levelItem.sendEvents.
	/// </summary>
	public const int EVENT_TO_PLAY_SPECIAL = 0;
	public const int EVENT_TO_START_ANIMATION = 2;

	public const int EVENT_TO_SHOW_STAR = 0;
	public const int EVENT_TO_HIDE_STAR = 1;

	public const int EVENT_ON_ANIMATION_END = 2;

	public bool isClickable = true;
	public string specialAnimName = string.Empty;
	public string SoundName = string.Empty;
	public bool isAnimationOnEvent = false;
	public bool isWillPlayAnimOnClick = false;
	public bool isRandomOnStart = false;	
	public bool playSpecialOnlyOnce = false;	
	public bool specialAnimLoop = false;
	SkeletonAnimation graphix;
	UI_TouchClickZone touchUIUtil;
	tk2dUIItem touchZone;
	
	int numOfClicks = 0;
	bool isEmptySkins = false;
	string nextClickAnim = null;
	bool playedsound = false;

	public override void configurate(){ 
	
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();		
		touchUIUtil = transform.FindChild("touch_zone").GetComponent<UI_TouchClickZone>();		
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();		
		
		base.configurate();		
		touchZone.gameObject.SetActive(isClickable);
		if(isClickable){
			checkSkinsIsEmpty();			
			setState("static_1", true, true);			
			checkIsContainClicks();
		}

		if(isAnimationOnEvent){
			// Freezes the animation until the start notification calls playCurrentAnimation.
			graphix.timeScale = 0;
		}

		if(isWillPlayAnimOnClick){
			graphix.timeScale = 0;
			touchZone.gameObject.SetActive(true);
			touchZone.OnDown += onMouseDown;			
		}else if(isRandomOnStart){
			graphix.timeScale = 0;
			// Random.Range with int bounds returns 0 to 99, so playback starts after 0 to 0.99
			// seconds.
			Invoke("play", Random.Range(0, 100) * 0.01f);
		}

		if(levelItem.sendEventsEnable[EVENT_ON_ANIMATION_END]){
			graphix.state.Complete += onAnimationEnd;
		}


	}

	void play(){
		graphix.timeScale = 1;
	}

	public override void addEventsToNotificationCenter(){
		base.addEventsToNotificationCenter();
		
		if(isAnimationOnEvent && levelItem.ownEventsEnable[EVENT_TO_START_ANIMATION]){			
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_START_ANIMATION], playCurrentAnimation);
		}

		if(levelItem.ownEventsEnable[EVENT_TO_PLAY_SPECIAL]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_PLAY_SPECIAL], toPlaySpecial);//уведомились о том, что пора активировать квест на звезду и проиграть соответствующую анимацию			
		}
	}

	protected override void removeEventsFromNotificationCenter(){
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_START_ANIMATION], playCurrentAnimation);		
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_PLAY_SPECIAL], toPlaySpecial);		
	}

	void playCurrentAnimation(object sender_in){		
		graphix.timeScale = 1;
		if(!playedsound){
			PlaySound(SoundName);
			playedsound = true;
		}
	}

	void checkSkinsIsEmpty(){		
		if(graphix.skeleton.data.skins.Count > 1){
			// Empty skins are detected from the name of the second skin only.
			isEmptySkins = graphix.skeleton.data.skins[1].name.Contains("empty");
		}		
	}

	void checkIsContainClicks(){
		string click = "click_" + (numOfClicks + 1).ToString();
		string target = click;
		if(isEmptySkins){			
			// Drops the first six characters of the skin name. A skin "xxxxxxblue" with no clicks
			// yet gives "blue_click_1". nextClickAnim keeps the unprefixed name because setState
			// adds the prefix again.
			target = graphix.skeleton.Skin.name.Substring(6) + "_" + click;			
		}
		if(graphix.state.Data.SkeletonData.FindAnimation(target) != null){			
			nextClickAnim = click;
			// Subscribes only if the next click animation exists. After the last one the handler
			// is removed and taps do nothing.
			touchZone.OnDown += onMouseDown;			
		}else{
			touchZone.OnDown -= onMouseDown;			
		}
	}

	void onAnimationEnd(Spine.AnimationState state, int trackIndex, int loopCount){		
		if(levelItem.sendEventsEnable[EVENT_ON_ANIMATION_END]){			
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_ANIMATION_END], this);						
		}		
	}

	protected virtual void onAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e){
		Debug.Log(e.ToString());
		switch(e.ToString()){
			case "show_animation":
				Debug.Log(e.Data.String);
				setState(e.Data.String, true, true);
				break;
			case "show_star":
				showStar();
				break;			
			case "hide_star":
				hideStar();
				break;		
		}
	}

	public void onMouseDown(){	
		// One-shot mode: the first tap starts playback, resets the cursor, and removes the touch
		// zone.
		if(isWillPlayAnimOnClick){
			playCurrentAnimation(null);
			touchUIUtil.cursorState = "arrow";
			touchZone.OnDown -= onMouseDown;
			touchZone.gameObject.SetActive(false);
			return;
		}
		numOfClicks++;					
		// Unsubscribes before checkIsContainClicks subscribes again, which keeps a single
		// subscription.
		touchZone.OnDown -= onMouseDown;
		setState(nextClickAnim, false);
		checkIsContainClicks();
		// Random.Range(1, 5) with ints picks one of four press sounds, 1 to 4.
		PlaySound("Int_Anim" + Random.Range(1, 5) + "_Press");
	}

	void showStar(){
		touchZone.gameObject.SetActive(false);		
		touchZone.OnDown -= onMouseDown;		
		if(levelItem.sendEventsEnable[EVENT_TO_SHOW_STAR]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_TO_SHOW_STAR], this);			
		}
	}

	void hideStar(){
		touchZone.gameObject.SetActive(true);
		touchZone.OnDown += onMouseDown;
		if(levelItem.sendEventsEnable[EVENT_TO_HIDE_STAR]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_TO_HIDE_STAR], this);			
		}
	}

	//обработчик уведомления о том, что пора проиграть спец анимацию - звезда для задания активирована! 
	void toPlaySpecial(object sender_in){		
		if(specialAnimName != string.Empty){						
			setState(specialAnimName, specialAnimLoop, true);
		}
		// With playSpecialOnlyOnce, later quest notifications are ignored.
		if(playSpecialOnlyOnce && levelItem.ownEventsEnable[EVENT_TO_PLAY_SPECIAL]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_PLAY_SPECIAL], toPlaySpecial);//больше не подписываемся на получение уведомлений о проигрывании анимации - спец
		}				

		// Shares playedsound with playCurrentAnimation, so SoundName plays once whichever path
		// runs first.
		if(!playedsound){
			PlaySound(SoundName);
			playedsound = true;
		}
	}	

	public void PlayAnimForName(string name , bool isLoop_in = true, bool isHard = false)
	{
		setState(name,isLoop_in, isHard);
	}
	void setState(string name_in, bool isLoop_in = true, bool isHard = false){		
		string target = name_in;
		if(isEmptySkins){			
			target = graphix.skeleton.Skin.name.Substring(6) + "_" + target;			
		}		
		// isHard restarts an animation that is already playing.
		if(graphix.AnimationName == target && !isHard){
			return;
		}		
		// Also resumes an animation frozen by a timeScale of 0.
		graphix.timeScale = 1;
		graphix.gameObject.SetActive(false);
		bool flip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.state.Event += onAnimationEvent;
		graphix.AnimationName = target;
		graphix.Reset();		
		graphix.state.Event += onAnimationEvent;
		graphix.skeleton.flipX = flip;
		graphix.gameObject.SetActive(true);
	}

}
