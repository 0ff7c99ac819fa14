/*
 * A fireball that flies in a straight line at a target and reacts to what it hits. go sets a
 * constant velocity from directionToTarget. The trigger is connected only 0.5 s after configurate.
 * The mirror reflects it, the Dragon is told it was attacked, and bob's sensor sets him on fire
 * unless an object named fireballs: off exists. It burns away when dragon_attacked is posted and
 * is destroyed once outside x -2..13, y -2..10; OnDestroy drops the callback.
 */
using UnityEngine; 

public class LevelDragonsFireball:LevelObject
{
	Vector3	targetPoint;

	public float speed = 2f;

	bool isMain;

	ColliderExtension trigger;

	public override void configurate()
	{
		base.configurate();
		NotificationCenter.getI.addCallback("dragon_attacked", destroyByDragon);
		// Collisions in the first 0.5 s after configurate are ignored because the trigger is not
		// yet subscribed.
		Invoke ("enableTrigger", 0.5f);
	}

	void enableTrigger()
	{
		trigger = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}

	
	public void go(Vector3 targetPoint_in, bool isMain_in)
	{
		targetPoint = targetPoint_in;
		isMain = isMain_in;

		rigidbody2D.velocity = directionToTarget()*speed;
	}

	Vector2 directionToTarget()
	{

		Transform bob = GameObject.Find ("bob").transform;

		Vector2 vec=Vector2.zero;

		// Straight vertical or horizontal targets skip the ratio; a target at the fireball's own
		// position gives (0, 1).
		if(transform.position.x-targetPoint.x==0)
		{
			vec.y = (transform.position.y>targetPoint.y) ? -1 : 1;
		}
		else if(transform.position.y-targetPoint.y==0)
		{
			vec.x = (transform.position.x>targetPoint.x) ? -1 : 1;
		}
		else
		{
			float yPath =Mathf.Abs(transform.position.y-targetPoint.y);
			float xPath = Mathf.Abs(transform.position.x-targetPoint.x);
		
			// The components sum to 1 in absolute value rather than having unit length. A target 3
			// right and 1 up gives (0.75, 0.25), which at speed 2 becomes a velocity of (1.5,
			// 0.5).
			vec.x = xPath/(xPath+yPath);
			vec.y = 1-vec.x;

			vec.x = (transform.position.x>targetPoint.x) ? -vec.x : vec.x;
			vec.y = (transform.position.y>targetPoint.y) ? -vec.y : vec.y;
		}

		return vec;
	}

	void onTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.transform.parent.parent.name == "mirror")
		{
			PlaySound("Fireball_Mirror");
			mirror ();
		}

		if (collider_in.transform.parent.parent.name == "Dragon")
		{	
			collider_in.transform.parent.parent.GetComponent<LevelDragonBoss> ().attacked ();

			PlaySound("Dragon_Hurt");
			// Destroys the hit collider's object; the fireball itself is not destroyed here.
			GameObject.Destroy (collider_in.gameObject);
		}
		
		if (collider_in.name == "sensor")
		{
			//ANDROID FIX
			if(GameObject.Find ("fireballs: off")==null)
			{
				if (collider_in.transform.parent.name == "bob")
				{
					// Bob is set on fire and the fireball removed only while isFailed is false.
					if(collider_in.transform.parent.GetComponent<BobController>().isFailed==false)
					{
						collider_in.transform.parent.GetComponent<BobController> ().fire();
						GameObject.Destroy (gameObject);
					}
				}
			}
		}


	}

	/************************************************************************/
	/* Mechanics                                                                     */
	/************************************************************************/
	public void mirror()
	{
		if (isMain == false)
		{
			// A normal fireball reverses x and sets y to speed with the opposite sign, so (1.5,
			// 0.5) at speed 2 becomes (-1.5, -2).
			rigidbody2D.velocity = new Vector2(-rigidbody2D.velocity.x, -speed*rigidbody2D.velocity.y/Mathf.Abs(rigidbody2D.velocity.y));
		}
		else 
		{
			// The main shot leaves the mirror moving right at speed.
			rigidbody2D.velocity = new Vector2(speed, 0);
		}
	}

	void Update()
	{
		if (transform.position.x < -2 || transform.position.x > 13 || transform.position.y < -2 || transform.position.y>10)
		{
			NotificationCenter.getI.removeCallback("dragon_attacked", destroyByDragon);
			GameObject.Destroy (gameObject);
		}
	}

	void destroyByDragon(object sender_in)
	{
		NotificationCenter.getI.removeCallback("dragon_attacked", destroyByDragon);
		transform.FindChild ("graphics_2").gameObject.SetActive (true);
		transform.FindChild ("graphics_2").GetComponent<SkeletonAnimation> ().AnimationName = "burn_away";
		transform.FindChild("graphics_2").GetComponent<SkeletonAnimation>().Reset();
		// The burn effect is moved to the parent first, so destroying the fireball leaves it
		// playing.
		transform.FindChild ("graphics_2").parent = transform.parent;
		GameObject.Destroy (gameObject);
	}

	void OnDestroy()
	{
		NotificationCenter.getI.removeCallback("dragon_attacked", destroyByDragon);
	}
}
