/*
 * Fades a sprite, or with IsText the text mesh among its children, in or out by stepping alpha
 * once a frame. isOverlay sets the direction: show and showNew fade in, hide and hideNew fade out.
 * OverlayAnimation steps 0.03 and destroys the object once faded out, while OverlayAnimationNew
 * steps 0.1, can fade text and leaves the object in place.
 */
using UnityEngine;
using System.Collections;

public class UI_ShowHide : MonoBehaviour
{
	public bool IsHide;
	public bool IsText;
	private tk2dSprite overlay;
	private tk2dTextMesh overlayText;
	private bool isOverlay;

	// Use this for initialization
	void Start()
	{
		this.overlay = this.gameObject.GetComponent<tk2dSprite>();
		if(IsText) this.overlayText = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
		// With IsHide the object starts below zero alpha, fully transparent, so a later show fades
		// it in.
		if(this.IsHide)
		{
			if(IsText)
			{
				Debug.Log(overlayText.color);
				overlayText.color = new Color(0,0,0, -0.03f);
			}else{
				overlay.color = new Color(0,0,0, -0.03f);
			}
		}
	}

	public void show()
	{
		isOverlay = false;
		overlay = GetComponent<tk2dSprite>();
		// The collider goes on with the fade-in; the fade-out in OverlayAnimation turns it off
		// before destroying.
		GetComponent<BoxCollider>().enabled = true;
		StopCoroutine("OverlayAnimation");
		StartCoroutine("OverlayAnimation");
	}
	
	public void hide()
	{
		isOverlay = true;
		overlay = GetComponent<tk2dSprite>();
		StopCoroutine("OverlayAnimation");
		StartCoroutine("OverlayAnimation");
	}
	public void showNew()
	{
		isOverlay = false;
		overlay = GetComponent<tk2dSprite>();
		if(IsText) this.overlayText = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
		StopCoroutine("OverlayAnimationNew");
		StartCoroutine("OverlayAnimationNew");
	}
	
	public void hideNew()
	{
		isOverlay = true;
		overlay = GetComponent<tk2dSprite>();
		if(IsText) this.overlayText = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
		StopCoroutine("OverlayAnimationNew");
		StartCoroutine("OverlayAnimationNew");
	}

	IEnumerator OverlayAnimationNew()
	{
		float targetAlpha;
		float alphaFactor;
		if(isOverlay)
		{
			targetAlpha = 0;
			alphaFactor = -0.1f;
		}else{
			if(!IsText){
				overlay.color = new Color(255, 255, 255, 0);
			}else{
				overlayText.color = new Color(255, 255, 255, 0);
			}
			targetAlpha = 1;
			alphaFactor = 0.1f;
		}
		while(true)
		{
			if(!IsText){
				overlay.color += new Color(0,0,0,alphaFactor);
			}else{
				overlayText.color += new Color(0,0,0,alphaFactor);
			}
			if(!IsText)
			{
				if(overlay.color.a >= targetAlpha && targetAlpha > 0 || overlay.color.a <= 0 && targetAlpha == 0)
				{
					overlay.color = new Color(255, 255, 255, targetAlpha);
					break;
				}
			}else{
				if(overlayText.color.a >= targetAlpha && targetAlpha > 0 || overlayText.color.a <= 0 && targetAlpha == 0)
				{
					overlayText.color = new Color(255, 255, 255, targetAlpha);
					break;
				}
			}
			// Yielding a plain value waits one frame, so a fade takes about 10 frames at 0.1 per
			// step.
			yield return Time.deltaTime;
		}
		
		if(isOverlay)
		{
			isOverlay = false;
		}else{
			isOverlay = true;
		}
	}
	
	IEnumerator OverlayAnimation()
	{
		float targetAlpha;
		float alphaFactor;
		if(isOverlay)
		{
			targetAlpha = 0;
			alphaFactor = -0.03f;
		}else{
			overlay.color = new Color(255, 255, 255, 0);
			targetAlpha = 1;
			alphaFactor = 0.03f;
		}
		while(true)
		{
			overlay.color += new Color(0,0,0,alphaFactor);
			// From 0, 34 steps of 0.03 reach 1.02, at least 1, so a fade-in takes about 34 frames
			// before the colour is set to the exact target.
			if(overlay.color.a >= targetAlpha && targetAlpha > 0 || overlay.color.a <= 0 && targetAlpha == 0)
			{
				overlay.color = new Color(255, 255, 255, targetAlpha);
				break;
			}
			yield return Time.deltaTime;
		}
		
		// A fade-out ends by destroying the GameObject; a fade-in only flips isOverlay.
		if(isOverlay)
		{
			GetComponent<BoxCollider>().enabled = false;
			isOverlay = false;
			Destroy(gameObject);
		}else{
			isOverlay = true;
		}
	}

	void OnDestroy()
	{
		StopCoroutine("OverlayAnimation");
		StopCoroutine("OverlayAnimationNew");
	}
}
