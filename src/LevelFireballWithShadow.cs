/*
 * Drops a fireball on a timed sequence after its own activation event arrives: a sibling shadow
 * fades in and pulses as a warning, then the body turns non-kinematic and falls while the shadow
 * fades out. The trigger handler decides what a hit does, and crash then freezes the body, removes
 * its physics collider and plays burn_away once. When that animation ends, the crash event is
 * posted and the whole parent is destroyed.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class LevelFireballWithShadow : LevelObject 
{
	/// <summary>
	/// Both indices are 0 but read different arrays: this one ownEvents (received),
	/// EVENT_ON_CRASHED sendEvents (posted).
	/// </summary>
	public const int EVENT_TO_ACTIVATE = 0;
	public const int EVENT_ON_CRASHED = 0;

	public float timeBeforeShadow = 1;
	public float timeBeforeFalling = 2;

	private ColliderExtension trigger;
	private GameObject particleEffect;
	private float speed = 15;
	private SkeletonAnimation graphix;
	private tk2dSprite shadow;
	private bool isCrashed;

	public override void configurate()
	{
		base.configurate();

		trigger = base.transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		
		trigger.onColliderEnter_evnt += onTriggerEnter;
		
		graphix = base.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		// The shadow is a sibling under the same parent, kept hidden until showShadow fades it in.
		base.transform.parent.FindChild("shadow").gameObject.SetActive(false);
	}

	public override void addEventsToNotificationCenter() 
	{
		base.addEventsToNotificationCenter();

		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();

		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}

	private void onActivate(object sender)
	{
		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
		{
			// Unsubscribing makes activation one-shot. Both delays count from this call, so with
			// the defaults the shadow appears after 1 s and the fall starts after 2 s.
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
		
		Invoke("showShadow", timeBeforeShadow);
		Invoke("fallDown", timeBeforeFalling);
	}

	private void showShadow()
	{
		PlaySound("Shadow_Show");
		
		shadow = base.transform.parent.FindChild("shadow").gameObject.GetComponent<tk2dSprite>();
		shadow.color = new Color(0, 0, 0, 0);
		shadow.gameObject.SetActive(true);

		StartCoroutine("showShadowIterator");
	}

	/// <summary>
	/// Adds 0.05 alpha per frame, so the fade from 0 takes about 20 frames rather than a fixed
	/// time; each yield resumes on the next frame.
	/// </summary>
	private IEnumerator showShadowIterator()
	{	
		while(true)
		{
			shadow.color += new Color(0, 0, 0, 0.05f);

			if(shadow.color.a >= 1)
			{
				break;
			}

			yield return Time.deltaTime;
		}

		StartCoroutine("attentionIterator");
	}

	private void hideShadow()
	{
		shadow = base.transform.parent.FindChild("shadow").gameObject.GetComponent<tk2dSprite>();
		shadow.color = new Color(0, 0, 0, 1);
		shadow.gameObject.SetActive(true);
		
		StartCoroutine("hideShadowIterator");
	}

	private IEnumerator hideShadowIterator()
	{	
		// The pulse is stopped first; otherwise it would keep pushing alpha back toward 1 against
		// the fade-out.
		StopCoroutine("attentionIterator");

		while(true)
		{
			shadow.color += new Color(0, 0, 0, -0.05f);
			
			if(shadow.color.a <= 0)
			{
				break;
			}
			
			yield return Time.deltaTime;
		}
	}

	/// <summary>
	/// Pulses alpha between 0.7 and 1 by 0.01 per frame, about 30 frames each way, until
	/// hideShadowIterator stops it.
	/// </summary>
	private IEnumerator attentionIterator()
	{
		bool isRising = false;

		while(true)
		{
			if(isRising)
			{
				shadow.color += new Color(0, 0, 0, 0.01f);

				if(shadow.color.a >= 1)
				{
					isRising = false;
				}
			}
			else
			{
				shadow.color += new Color(0, 0, 0, -0.01f);
				
				if(shadow.color.a <= 0.7f)
				{
					isRising = true;
				}
			}
			
			yield return Time.deltaTime;
		}
	}

	private void fallDown()
	{
		turnOnParticleEffect();

		// Leaving kinematic mode hands the body to the physics engine, so it starts to fall.
		base.rigidbody2D.isKinematic = false;

		PlaySound("Fireball_Falling");

		hideShadow();
	}

	private void turnOnParticleEffect()
	{
		base.transform.FindChild("fire_on_the_ground").gameObject.SetActive(true);
		base.transform.localPosition += new Vector3(0, 0, -4f);
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		BobController bob = null;

		// The hero can be hit through a collider one or two levels below the "bob" object; the
		// grandparent check runs second and wins if both match.
		if(collider_in.transform.parent.name == "bob")
		{
			bob = collider_in.transform.parent.GetComponent<BobController>();
		}

		if(collider_in.transform.parent.parent.name == "bob")
		{
			bob = collider_in.transform.parent.parent.GetComponent<BobController>();
		}
		
		// A hero who has already failed is not set on fire; the hit falls through to the other
		// checks, so it can still crash on ground or a solid collider.
		if((bob != null)&&(!bob.isFailed))
		{
			bob.fire();
			
			crash();
		}
		else if(collider_in.transform.parent.parent.name == "ground")
		{
			crash();
		}
		else if(collider_in.transform.parent.parent.GetComponent<LevelBlockGun>() != null)
		{
			collider_in.transform.parent.parent.GetComponent<LevelBlockGun>().crash();

			crash();
		}
		else if(collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>() != null)
		{
			collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>().buttonPressed(true);
			
			crash();
		}
		else if(collider_in.transform.parent.GetComponent<LevelSkeleton>() != null)
		{
			LevelSkeleton levelSkeleton = collider_in.transform.parent.GetComponent<LevelSkeleton>();

			levelSkeleton.fire();
			
			crash();
		}
		// Any other solid collider ends the fall too; only one check crashes the ball per hit.
		else if(!collider_in.isTrigger)
		{
			crash();
		}
	}

	private void crash()
	{
		// Freezes the body and removes its physics collider, then waits for the one-shot burn_away
		// animation before onCrashed removes the object.
		PlaySound("Fireball_Explosion");

		base.rigidbody2D.isKinematic = true;
		
		base.transform.parent.FindChild("shadow").gameObject.SetActive(false);
		Destroy(base.transform.FindChild("colliders").FindChild("physics").gameObject);

		base.transform.FindChild("fire_on_the_ground").GetComponent<ParticleSystem>().Stop();

		// Detaching the handler keeps later contacts from crashing the fireball a second time.
		trigger.onColliderEnter_evnt -= onTriggerEnter;

		base.rigidbody2D.velocity = Vector2.zero;

		setState("burn_away", false);
		graphix.state.End += onCrashed;
	}

	private void onCrashed(Spine.AnimationState state, int trackIndex)
	{
		// End can be raised more than once; the flag makes the post and destroy happen only once.
		if(isCrashed)
		{
			return;
		}
		
		isCrashed = true;
		
		graphix.state.End -= onCrashed;
		
		if(levelItem.sendEventsEnable[EVENT_ON_CRASHED])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_CRASHED], this);
		}
		
		// Destroying the parent takes the shadow sibling with it.
		Destroy(base.transform.parent.gameObject);
	}

	/// <summary>
	/// Restarts the skeleton on a new animation; a call with the current name is ignored unless
	/// isHard is true. flipX is read before Reset and written back after it, so the facing
	/// survives.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if((graphix.AnimationName == name_in)&&(!isHard))
		{
			return;
		}

		graphix.gameObject.SetActive(false);

		bool isFlip = graphix.skeleton.flipX;

		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();

		graphix.skeleton.flipX = isFlip;

		graphix.gameObject.SetActive(true);
	}
}
