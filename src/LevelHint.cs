/*
 * Hides a hint until a notification or forcedAnimate reveals it. On reveal it shows the arrow, the
 * mouse and the graphics, optionally plays appearance animations or an alpha fade-in, then enables
 * the Animator. isBubble leaves out the arrow and the mouse. isDoubleSpine uses a Spine "hand"
 * that runs "appearance", then loops "animation", then "Fade". Otherwise a tk2dSprite is faded by
 * coroutines. A hide notification fades a shown hint out and destroys an unshown one at once.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class LevelHint : LevelObject {

	/// <summary>
	/// Indices into levelItem.ownEvents and ownEventsEnable. Both hide slots call the same handler.
	/// </summary>
	public const int TO_ANIMATE = 0;
	public const int TO_HIDE = 1;
	public const int TO_HIDE2 = 2;

	public bool isDoubleSpine = false;
	public bool toFadeInOnShow = false;
	public bool isBubble = false;

	Animator showAnimator;	
	SkeletonAnimation arrow;
	SkeletonAnimation mouse;
	SkeletonAnimation hand;
	tk2dSprite graphics;
	bool isShowed = false;

	public override void configurate(){
		base.configurate();

		// Once shown, a further configurate call, such as the one from forcedAnimate, must not
		// hide the parts again.
		if(isShowed){
			return;
		}

		showAnimator = GetComponent<Animator>();
		showAnimator.enabled = false;

		if(!isBubble){
			arrow = transform.FindChild("arrow").GetComponent<SkeletonAnimation>();
			arrow.gameObject.SetActive(false);

			mouse = transform.FindChild("mouse").GetComponent<SkeletonAnimation>();
			mouse.gameObject.SetActive(false);
		}	

		if(isDoubleSpine){
			hand = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();			
			hand.gameObject.SetActive(false);
		}else{
			graphics = transform.FindChild("graphics").GetComponent<tk2dSprite>();			
			graphics.gameObject.SetActive(false);
		}			
	}
	
	public override void addEventsToNotificationCenter(){
		base.addEventsToNotificationCenter();

		if(levelItem.ownEventsEnable[TO_ANIMATE]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_ANIMATE], animate);//показать подсказку при биспроигрыше
		}

		if(levelItem.ownEventsEnable[TO_HIDE]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE], hide);//скрыть подсказку, если нет победы						
		}

		if(levelItem.ownEventsEnable[TO_HIDE2]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE2], hide);//скрыть подсказку, если нет победы						
		}
	}

	protected override void removeEventsFromNotificationCenter(){
		base.removeEventsFromNotificationCenter();
		if(levelItem.ownEventsEnable[TO_ANIMATE]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);//показать подсказку при биспроигрыше
		}

		if(levelItem.ownEventsEnable[TO_HIDE]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE], hide);//скрыть подсказку, если нет победы						
		}			

		if(levelItem.ownEventsEnable[TO_HIDE2]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE2], hide);//скрыть подсказку, если нет победы						
		}			
	}

	void animate(object sender){
		// Unsubscribes itself, so the reveal runs for the first notification only.
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		isShowed = true;

		if(!isBubble){
			arrow.gameObject.SetActive(true);
			mouse.gameObject.SetActive(true);
		}

		if(isDoubleSpine){			
			hand.gameObject.SetActive(true);
		}else{
			graphics.gameObject.SetActive(true);
		}
		if(toFadeInOnShow){
			fadeIn();
		}
		
		showAnimator.enabled = true;
	}

	public void forcedAnimate(){
		// Reuses configurate to fetch the child references when no notification has configured the
		// hint yet.
		configurate();
		isShowed = true;
		if(!isBubble){
			arrow.gameObject.SetActive(true);
			mouse.gameObject.SetActive(true);
		}

		if(isDoubleSpine){			
			hand.gameObject.SetActive(true);
		}else{
			graphics.gameObject.SetActive(true);
		}
		if(toFadeInOnShow){
			fadeIn();
		}
		showAnimator.enabled = true;
	}

	void fadeIn(){		
		PlaySound("i_hint");
		if(!isBubble){			
			arrow.loop = false;
			arrow.AnimationName = "appearance";
			// The End handler swaps to the looping "animation" once "appearance" finishes.
			arrow.state.End += onAppearanceArrowEnd;

			mouse.loop = false;
			mouse.AnimationName = "appearance";
			mouse.state.End += onAppearanceMouseEnd;
		
		}

		if(isDoubleSpine){	
			hand.loop = false;
			hand.AnimationName = "appearance";
			hand.state.End += onAppearanceHandEnd;
		}else{
			// Started by name so fadeOut can stop it with StopCoroutine("fadeInAnim").
			StartCoroutine("fadeInAnim");
		}	
	}
	

	void onAppearanceArrowEnd(Spine.AnimationState state, int trackIndex){
		Debug.Log("onAppearanceArrowEnd");
		arrow.state.End -= onAppearanceArrowEnd;
		arrow.loop = true;
		arrow.AnimationName = "animation";
		arrow.Reset();
		// In the double-Spine case the hand is also switched to its loop here and its own End
		// handler is removed, so whichever handler runs first wins.
		if(isDoubleSpine){
			hand.state.End -= onAppearanceHandEnd;				
			hand.loop = true;
			hand.AnimationName = "animation";
			hand.Reset();	
		}		
	}

	void onAppearanceMouseEnd(Spine.AnimationState state, int trackIndex){
		Debug.Log("onAppearanceMouseEnd");
		mouse.state.End -= onAppearanceMouseEnd;
		mouse.loop = true;
		mouse.AnimationName = "animation";
		mouse.Reset();

		if(isDoubleSpine){
			hand.state.End -= onAppearanceHandEnd;				
			hand.loop = true;
			hand.AnimationName = "animation";
			hand.Reset();	
		}		
	}

	void onAppearanceHandEnd(Spine.AnimationState state, int trackIndex){	
		hand.state.End -= onAppearanceHandEnd;		
		hand.loop = true;
		hand.AnimationName = "animation";
		hand.Reset();			
	}

	IEnumerator fadeInAnim(){
		// Alpha rises by 0.02 each frame, so the fade-in takes about 50 frames, whatever the frame
		// time.
		graphics.color = new Color(255, 255, 255, 0);
		do{			
			graphics.color = new Color(255, 255, 255, graphics.color.a + 0.02f);
			yield return Time.deltaTime;
		}while(graphics.color.a < 1);				
	}
	

	public void hide(object sender){		
		// A hint hidden before it was ever shown is destroyed with no fade.
		if(isShowed){
			fadeOut();
		}else{
			Destroy(gameObject);
		}
	}

	void fadeOut(){	
		// Stops a running fade-in so two coroutines do not drive the alpha at once.
		StopCoroutine("fadeInAnim");	
		if(!isBubble){
			// Removing the appearance handlers keeps a late End event from switching "Fade" back
			// to the looping animation.
			arrow.state.End -= onAppearanceArrowEnd;			
			arrow.loop = false;
			arrow.AnimationName = "Fade";
					
			mouse.state.End -= onAppearanceMouseEnd;			
			mouse.loop = false;
			mouse.AnimationName = "Fade";						
		}

		if(isDoubleSpine){
			hand.state.End -= onAppearanceHandEnd;	
			hand.loop = false;
			hand.AnimationName = "Fade";
		}else{
			StartCoroutine("fadeOutAnim");
		}	
	}

	/// <summary>
	/// Only the sprite path destroys the object in this class, once the alpha reaches 0.
	/// </summary>
	IEnumerator fadeOutAnim(){
		graphics.color = new Color(255, 255, 255, 1);
		do{									
			graphics.color = new Color(255, 255, 255, graphics.color.a - 0.02f);
			yield return Time.deltaTime;
		}while(graphics.color.a > 0);
		Destroy(gameObject);
	}

}
