/*
 * A fireball fired by a rotating gun. go places it at the gun and gives it a constant velocity
 * toward the gun's fireballPoint. On contact it passes an effect to the object it hits and
 * crashes. Crashing stops it, plays "burn_away" and destroys it when that animation ends; leaving
 * a fixed world rectangle destroys it at once.
 */
using UnityEngine;
using Spine;

public class LevelGunFireBall : LevelObject{
	private float speed = 15f;
	private Vector3 targetPoint;
	private ColliderExtension trigger;
	private GameObject particleEffect;
	private SkeletonAnimation graphix;

	/// <summary>
	/// Must run before any contact, because trigger and graphix are assigned here. With deepdown
	/// the ball sits one unit deeper in z than the gun.
	/// </summary>
	public void go(LevelRotatedGun gun, bool deepdown = false){
		transform.parent = gun.transform.parent;
		targetPoint = gun.fireballPoint.transform.position;

		transform.localPosition = gun.transform.localPosition;
		if(deepdown){
			transform.localPosition = new Vector3(gun.transform.localPosition.x, gun.transform.localPosition.y, gun.transform.localPosition.z + 1f);
		}
		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		rigidbody2D.velocity = makeCorrection() * speed;
		// After 0.1 s the ground-fire effect is switched on and the ball moves 4 units toward the
		// camera.
		Invoke("turnOnParticleEffect", 0.1f);
	}

	void turnOnParticleEffect(){
		transform.FindChild("fire_on_the_ground").gameObject.SetActive(true);
		transform.localPosition += new Vector3(0f, 0f, -4f);
	}

	/// <summary>
	/// Builds a direction whose |x| + |y| is 1 rather than a unit vector. With dx 3 and dy 1 it
	/// gives (0.75, 0.25) before the signs are applied, so the speed of 15 produces about 11.9
	/// units per second.
	/// </summary>
	Vector2 makeCorrection(){
		Vector2 returnedVector = Vector2.zero;
		float diffY = Mathf.Abs(transform.position.y - targetPoint.y);
		float diffX = Mathf.Abs(transform.position.x - targetPoint.x);
		returnedVector.x = diffX / (diffX + diffY);
		returnedVector.y = 1f - returnedVector.x;
		returnedVector.x = (transform.position.x > targetPoint.x) ? -returnedVector.x : returnedVector.x;
		returnedVector.y = (transform.position.y > targetPoint.y) ? -returnedVector.y : returnedVector.y;
		return returnedVector;
	}

	void onTriggerEnter(Collider2D collider_in){
		// From the ground on, only the first matching check crashes the ball, so one contact
		// crashes it once.
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && !collider_in.transform.parent.GetComponent<BobController>().isFailed){
			collider_in.transform.parent.GetComponent<BobController>().fire();
			crash();
			AchievementsManager.instance.achievementUnlocked("Friendly_Fire");
		}

		// An object named "wilson" is pushed right with a force of 60 whatever the ball's
		// direction, and the crash checks below still run.
		if(collider_in.transform.parent.parent.name == "wilson"){
			collider_in.transform.parent.parent.rigidbody2D.AddForce(Vector2.right * 60f);
		}
		
		if(collider_in.transform.parent.parent.name == "ground"){
			crash();
		}else if(collider_in.transform.parent.parent.GetComponent<LevelBlockGun>() != null){
			collider_in.transform.parent.parent.GetComponent<LevelBlockGun>().crash();
			crash();
		}else if(collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>() != null){
			collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>().buttonPressed(true);
			crash();
		}else if(collider_in.transform.parent.parent.GetComponent<LevelBumblebee>() != null){
			collider_in.transform.parent.parent.GetComponent<LevelBumblebee>().fire();
			crash();
		}else if(collider_in.transform.parent.GetComponent<LevelFrog>() != null){
			collider_in.transform.parent.GetComponent<LevelFrog>().fire();
			crash();
		}else if(collider_in.transform.parent.GetComponent<LevelSkeleton>() != null){
			Debug.Log("skeleton detected");
			collider_in.transform.parent.GetComponent<LevelSkeleton>().fire();
			crash();
		}else if(!collider_in.isTrigger){
			// A solid collider that no check above matched stops the ball too.
			crash();
		}
	}

	/// <summary>
	/// Unsubscribing from the trigger ensures later contacts during the burn animation are ignored.
	/// Destruction waits for the animation's End event.
	/// </summary>
	void crash(){
		transform.FindChild("fire_on_the_ground").GetComponent<ParticleSystem>().Stop();
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		rigidbody2D.velocity = Vector2.zero;
		PlaySound("Bullet_Explosion");
		setState("burn_away", false);
		graphix.state.End += onCrashed;
	}

	void onCrashed(Spine.AnimationState state, int trackIndex){
		graphix.state.End -= onCrashed;
		Destroy(gameObject);
	}

	/// <summary>
	/// The ball is destroyed once it leaves world x -2 to 13 or y -2 to 10, even if it never hit
	/// anything.
	/// </summary>
	void Update(){
		if(transform.position.x < -2f || transform.position.x > 13f || transform.position.y < -2 || transform.position.y > 10f){
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Keeps the current flipX across the animation reset so the burn animation faces the way the
	/// ball was drawn.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false){
		if(graphix.AnimationName == name_in && !isHard){
			return;
		}
        graphix.gameObject.SetActive(false);
        bool isReverse = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isReverse;
        graphix.gameObject.SetActive(true);
	}
}
