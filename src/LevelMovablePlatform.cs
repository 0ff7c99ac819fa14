/*
 * Moves a platform along waypoints taken from the children of a sibling "path" object, either on
 * notification events or, with the rotation tool, by following a rotatable UI value each frame.
 * Event handlers build currentWay, a queue of {"point","id"} tables, and start the movePlatform
 * coroutine, which drives the "colliders" child body toward each entry in turn and updates
 * currentPoint as each is reached. currentWay and nextPoint are non-null only while a move runs,
 * and every move handler reads them to decide whether to stop and replace that move. Colliders
 * reported by ColliderExtension are kept as riders, which rotation moves carry along and waypoint
 * arrivals stop.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelMovablePlatform : LevelObject 
{
	/// <summary>
	/// Indices into levelItem.ownEvents and ownEventsEnable, the events this platform listens for.
	/// </summary>
	public const int EVENT_MOVE = 0;
	public const int EVENT_MOVE_TO_BACK_ONE = 1;
	public const int EVENT_MOVE_TO_FRONT_ONE = 2;
	public const int EVENT_MOVE_TO_BACK_UNTILL_END = 3;
	public const int EVENT_MOVE_TO_FRONT_UNTILL_END = 4;
	/// <summary>
	/// Indices into levelItem.sendEvents and sendEventsEnable; they share values with the listen
	/// indices but address a separate array.
	/// </summary>
	public const int EVENT_IS_BEGIN_TO_MOVE = 0;
	public const int EVENT_IS_END_TO_MOVE = 1;
	
	/// <summary>
	/// Index in points of the last waypoint reached; toMove may also set it to the target of a move
	/// it interrupts.
	/// </summary>
	[HideInInspector][SerializeField]
	public int currentPoint = 0;
	[SerializeField][HideInInspector]
	public float speed;
	public bool useRotationTool;
	[HideInInspector]
	public LevelRotatatedUI rotationItem;
		
	/// <summary>
	/// Boxed Vector3 waypoints in the child order of "path", each given this object's z.
	/// </summary>
	protected System.Collections.ArrayList points;
	/// <summary>
	/// Last direction asked for, "front" or "back"; toMove reads it to travel the opposite way.
	/// </summary>
	protected string ray;
	/// <summary>
	/// Current target, with keys "point" (Vector3) and "id" (index in points); null when no move
	/// runs.
	/// </summary>
	protected System.Collections.Hashtable nextPoint;
	/// <summary>
	/// Targets still to visit after nextPoint, consumed from index 0; null when idle.
	/// </summary>
	protected System.Collections.ArrayList currentWay;
	protected ColliderExtension colliderExtension;
	/// <summary>
	/// Clamp limits for rotation mode, taken from points[0] and points[2].
	/// </summary>
	private Vector3 minBorder;
	private Vector3 maxBorder;
	/// <summary>
	/// Rotation value last applied; it starts at 0, so the first differing UI value gives one step.
	/// </summary>
	private float rotationValue;

	public bool isVerticalMoving = false;
    public bool isDetectObjects = true;
    public string debugPointGraphixName = "circle";

	/// <summary>
	/// Non-trigger colliders currently touching the platform, held without duplicates.
	/// </summary>
	System.Collections.ArrayList collidersOnPlatform = new System.Collections.ArrayList();
	
	public override void configurate()
	{
		base.configurate();
		
		// Every child of the sibling "path" becomes a waypoint, in child order.
		Transform pointsPath = transform.parent.FindChild("path");
		points = new System.Collections.ArrayList();
		for (int i = 0; i < pointsPath.childCount; i++)
		{
			points.Add(new Vector3(pointsPath.GetChild(i).position.x, pointsPath.GetChild(i).position.y, transform.position.z));
		}	
		
		// Without detection collidersOnPlatform stays empty, so rotation moves carry no riders.
		if (isDetectObjects)
		{
			colliderExtension = gameObject.GetComponent<ColliderExtension>();
            colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
			colliderExtension.onColliderExit_evnt += onTriggerExit2D;
		}
        if (useRotationTool)
        {
            // Must run after points is filled, since it reads points[0] and points[2].
            configurateAsUsedRotationTool();
        }
		createJoint();
    }
	
	/// <summary>
	/// Adds a Rigidbody2D with rotation locked and a HingeJoint2D joined to the "colliders" child
	/// body, the body whose velocity movePlatform sets.
	/// </summary>
	private void createJoint()
	{
		gameObject.AddComponent<Rigidbody2D>();
		rigidbody2D.fixedAngle = true;
		
		gameObject.AddComponent<HingeJoint2D>();
		gameObject.GetComponent<HingeJoint2D>().connectedBody = transform.FindChild("colliders").gameObject.rigidbody2D;
	}
	
	/// <summary>
	/// Reached only when levelItem.isEventsObject, so the level-end cleanup is registered only for
	/// event objects; each move callback is added only when its ownEventsEnable flag is set.
	/// </summary>
	public override void addEventsToNotificationCenter()
	{		
		base.addEventsToNotificationCenter();
		
		NotificationCenter.getI.addCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback("levelFailed", onLevelEnded);
		
		if (levelItem.ownEventsEnable[EVENT_MOVE])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE], toMove);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_ONE])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_ONE], toMoveOneBack);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_ONE])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_ONE], toMoveOneFront);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_UNTILL_END])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_UNTILL_END], toMoveBackTillEnd);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_UNTILL_END])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_UNTILL_END], toMoveFrontTillEnd);
	}	
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		
		NotificationCenter.getI.removeCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback("levelFailed", onLevelEnded);
		
		// Matches configurate, which registers callbacks only for event objects; the level-end
		// callbacks above are removed in every case.
		if (!levelItem.isEventsObject)
			return;
		
		if (levelItem.ownEventsEnable[EVENT_MOVE])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE], toMove);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_ONE])	
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_ONE], toMoveOneBack);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_ONE])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_ONE], toMoveOneFront);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_BACK_UNTILL_END])	
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_BACK_UNTILL_END], toMoveBackTillEnd);
		if (levelItem.ownEventsEnable[EVENT_MOVE_TO_FRONT_UNTILL_END])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_MOVE_TO_FRONT_UNTILL_END], toMoveFrontTillEnd);
	}

	/// <summary>
	/// The rotation item must be a sibling named "rotation_item(Clone)"; at least three waypoints
	/// are needed, and the third, not the last, is the far border.
	/// </summary>
	private void configurateAsUsedRotationTool()
    {
        rotationItem = transform.parent.FindChild("rotation_item(Clone)").GetComponent<LevelRotatatedUI>();

        minBorder = (Vector3)points[0];
        maxBorder = (Vector3)points[2];
    }

	protected void toMove()
	{
		toMove(null);
	}

	/// <summary>
	/// Ping-pong move: a running move first counts its target as reached, then the platform goes to
	/// the far end opposite to ray. With three points, at 0 and no ray it goes 1, 2 and sets ray
	/// "front"; the next call, at 2, goes 1, 0.
	/// </summary>
	protected void toMove(UnityEngine.Object sender_in = null)
	{
		if (currentWay != null)
		{
			StopCoroutine("movePlatform");
			currentPoint = (int)nextPoint["id"];
		}
		currentWay = new System.Collections.ArrayList();
		// At the last waypoint the only way is back, whatever ray holds.
		if ((currentPoint + 1) == points.Count)
			ray = "front";
		if (ray == "front")
			toMoveBackTillEnd(this);
		else
			toMoveFrontTillEnd(this);
	}

	/// <summary>
	/// ray is set even when the call returns early, so a later toMove heads front. The target is
	/// worked out from currentPoint, the last waypoint reached, not the one being approached.
	/// </summary>
	void toMoveOneBack(UnityEngine.Object sender_in)
	{
		ray = "back";
		if (currentPoint == 0)
			return;
		
		if (currentWay != null)
		{
			// points holds boxed values, so this compares list entries; a running move already
			// heading to that waypoint is left alone. E.g. reached 2 and moving to 1, a new
			// one-back call targets 1 and returns.
			if (points[currentPoint - 1] == points[(int)nextPoint["id"]])
				return;
			StopCoroutine("movePlatform");
		}
		
		currentWay = new System.Collections.ArrayList();
		System.Collections.Hashtable currentHash = new System.Collections.Hashtable();
		currentHash.Add("point", points[currentPoint - 1]);
		currentHash.Add("id", currentPoint - 1);
		currentWay.Add(currentHash);
		
		StartCoroutine("movePlatform");
	}

	/// <summary>
	/// Mirror of toMoveOneBack toward higher indices; at the last waypoint it only records ray.
	/// </summary>
	void toMoveOneFront(UnityEngine.Object sender_in)
	{
		ray = "front";
		if (currentPoint >= (points.Count - 1))
			return;

		if (currentWay != null)
		{
			if (points[currentPoint + 1] == points[(int)nextPoint["id"]])
				return;
			StopCoroutine("movePlatform");
		}
		
		currentWay = new System.Collections.ArrayList();
		System.Collections.Hashtable currentHash = new System.Collections.Hashtable();
		currentHash.Add("point", points[currentPoint + 1]);
		currentHash.Add("id", currentPoint + 1);
		currentWay.Add(currentHash);
		
		StartCoroutine("movePlatform");
	}

	/// <summary>
	/// Queues every waypoint after currentPoint; currentPoint 1 of four points gives ids 2, 3.
	/// </summary>
	protected void toMoveFrontTillEnd(UnityEngine.Object sender_in)
	{
		ray = "front";
		if (currentPoint >= (points.Count - 1))
			return;
		// A running move is replaced by the new way rather than run twice.
		if (currentWay != null)
			StopCoroutine("movePlatform");
		currentWay = new System.Collections.ArrayList();
		for (int i = currentPoint + 1; i < points.Count; i ++)
		{
			System.Collections.Hashtable currentHash = new System.Collections.Hashtable();
			currentHash.Add("point", points[i]);
			currentHash.Add("id", i);
			currentWay.Add(currentHash);
		}
		if (currentWay.Count > 0)
			StartCoroutine("movePlatform");	
	}

	/// <summary>
	/// Queues waypoints from currentPoint - 1 down to 0; currentPoint 2 gives ids 1, 0.
	/// </summary>
	protected void toMoveBackTillEnd(UnityEngine.Object sender_in)
	{
		ray = "back";
		if (currentPoint == 0)
			return;
		// A running move is replaced by the new way rather than run twice.
		if (currentWay != null)
			StopCoroutine("movePlatform");
		currentWay = new System.Collections.ArrayList();
		for (int i = currentPoint - 1; i >= 0; i --)
		{
			System.Collections.Hashtable currentHash = new System.Collections.Hashtable();
			currentHash.Add("point", points[i]);
			currentHash.Add("id", i);
			currentWay.Add(currentHash);
		}
		if (currentWay.Count > 0)
			StartCoroutine("movePlatform");	
	}

	/// <summary>
	/// Started by name so StopCoroutine("movePlatform") can cancel it; a cancelled run skips the
	/// end hook, stop sounds and end event, and leaves currentWay set.
	/// </summary>
	IEnumerator movePlatform()
	{
		if (levelItem.sendEventsEnable[EVENT_IS_BEGIN_TO_MOVE])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_BEGIN_TO_MOVE], this);
		
		// The first target is taken before the loop; checkForEveryPoint runs each time a target is
		// taken.
		nextPoint = (System.Collections.Hashtable)currentWay[0];
		checkForEveryPoint();
		currentWay.RemoveAt(0);

		// Sounds are chosen by substrings of the object's name; "Press" is checked on its own, so
		// it can sound alongside either of the others.
		if (gameObject.name.IndexOf("flower") != -1)
			PlaySound("Flower_Moving");
		else if (gameObject.name.IndexOf("stone") != -1)
			PlaySound("Stone_Moving");
		if (gameObject.name.IndexOf("Press") != -1)
			PlaySound("Press_Short");

		// Eases in: speed is divided by 10, 8, 6, 4 and 2 over the first five frames, then runs at
		// full, and this restarts after each waypoint.
		int slowMotion = 10;
		checkCollidersOnPlatform();
		while (true)
		{
			transform.FindChild("colliders").rigidbody2D.velocity = Vector2.zero;
			Vector2 platformSpeed = Vector2.zero;
			Vector3 nextPointPos = (Vector3)nextPoint["point"];

			// Exact float comparison; an axis-aligned leg gets a unit direction on that axis.
			if (transform.position.x - nextPointPos.x == 0)
			{
				platformSpeed.y = transform.position.y > nextPointPos.y ? -1 : 1;
			}
			else if (transform.position.y - nextPointPos.y == 0)
			{
				platformSpeed.x = transform.position.x > nextPointPos.x ? -1 : 1;
			}
			else
			{
				// A diagonal leg splits speed by distance share so that |x| + |y| = 1: dx 3 and dy
				// 1 give 0.75 and 0.25 before signs are applied.
				float distanceY = Mathf.Abs(transform.position.y - nextPointPos.y);
				float distanceX = Mathf.Abs(transform.position.x - nextPointPos.x);

				platformSpeed.x = distanceX / (distanceX + distanceY);
				platformSpeed.y = 1 - platformSpeed.x;
				
				platformSpeed.x = transform.position.x > nextPointPos.x ? -platformSpeed.x : platformSpeed.x;
				platformSpeed.y = transform.position.y > nextPointPos.y ? -platformSpeed.y : platformSpeed.y;
			}

			platformSpeed *= speed;
			
			if (slowMotion > 0)
			{
				platformSpeed /= slowMotion;
				slowMotion -= 2;
			}

			// Velocity goes to the "colliders" child, while arrival below is measured on this
			// object's own position.
			transform.FindChild("colliders").rigidbody2D.velocity = platformSpeed;

			yield return Time.deltaTime;
			// Snaps once within 0.05 of the target, or within the last frame's step, so a fast
			// platform does not jump back and forth past it.
			if (Vector3.Distance(transform.position, (Vector3)nextPoint["point"]) <= Mathf.Max(0.05f, platformSpeed.magnitude * Time.deltaTime))
			{
				slowMotion = 10;
				// Riders named "idle" or "main" are stopped before the platform snaps onto the
				// waypoint.
				checkCollidersOnPlatform();
				transform.position = (Vector3)nextPoint["point"];
				currentPoint = (int)nextPoint["id"];
				if (currentWay.Count > 0)
				{
					nextPoint = (System.Collections.Hashtable)currentWay[0];
					checkForEveryPoint();
					currentWay.RemoveAt(0);
				}
				else
					break;
			}
		}
		transform.FindChild("colliders").rigidbody2D.velocity = Vector2.zero;
		// Clearing these marks the platform idle for the move handlers.
		currentWay = null;
		nextPoint = null;
		checkAfterTheEndOfMove();
		
		if (gameObject.name.IndexOf("flower") != -1)
			PlaySound("Stop_Flower_Moving");
		else if (gameObject.name.IndexOf("stone") != -1)
			PlaySound("Stop_Stone_Moving");

		if (levelItem.sendEventsEnable[EVENT_IS_END_TO_MOVE])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_END_TO_MOVE], this);
	}

	/// <summary>
	/// Zeroes the velocity of riders whose collider is named "idle" or "main".
	/// </summary>
	private void checkCollidersOnPlatform()
	{
		foreach (Collider2D collider in collidersOnPlatform) 
		{
			if (collider.name == "idle" || collider.name == "main")
				collider.rigidbody2D.velocity = Vector2.zero;
		}
	}
	
	/// <summary>
	/// Hooks for subclasses: checkAfterTheEndOfMove runs after a move completes, checkForEveryPoint
	/// each time a new target is taken.
	/// </summary>
	protected virtual void checkAfterTheEndOfMove()
	{
	}

	protected virtual void checkForEveryPoint()
	{
	}

	/// <summary>
	/// Trigger colliders are ignored, so only solid bodies count as riders.
	/// </summary>
	protected virtual void onTriggerEnter2D(Collider2D collider)
	{
		if(collider.isTrigger)
		{
			return;
		}
		if (!collidersOnPlatform.Contains(collider))
			collidersOnPlatform.Add(collider);
	}

	protected virtual void onTriggerExit2D(Collider2D collider)
	{
		if(collider.isTrigger)
		{
			return;
		}
		collidersOnPlatform.Remove(collider);
	}

	/// <summary>
	/// Rotation mode only: drops riders that became inactive, then turns each change of
	/// rotationItem.value of at least 0.01 into one fixed step of speed / 100.
	/// </summary>
	void Update()
	{
        if (useRotationTool)
        {
            for (int i = 0; i < collidersOnPlatform.Count; i++)
            {
                Collider2D collider = (Collider2D)collidersOnPlatform[i];
                if (!collider.gameObject.activeInHierarchy)
                {
                    onTriggerExit2D(collider);
                    // onTriggerExit2D removes the entry, so the index steps back to read the
                    // element that shifted into it.
                    i--;
                    continue;
                }
            }


            if ( Mathf.Abs(rotationValue - rotationItem.value) < 0.01)
                return;

            int componentValue = 0;
            if (rotationValue != rotationItem.value)
            {
                // A higher UI value moves the platform toward negative x or y.
                componentValue = rotationValue < rotationItem.value ? -1 : 1;

                if (isVerticalMoving)
                    transform.position += new Vector3(0, componentValue * speed / 100, 0);
                else
                    transform.position += new Vector3(componentValue * speed / 100, 0, 0);
            }
            
            rotationValue = rotationItem.value;


            // Vertical clamps assume points[0] lies above points[2], horizontal ones that
            // points[0] lies left of it; riders move only when no clamp applies, e.g. horizontal
            // borders 0 and 5 with x at 5.2 snap to 5 and give no rider step.
            if (isVerticalMoving)
            {
                if (transform.position.y >= minBorder.y)
                    transform.position = new Vector3(transform.position.x, minBorder.y, transform.position.z);
                else if (transform.position.y <= maxBorder.y)
                    transform.position = new Vector3(transform.position.x, maxBorder.y, transform.position.z);
                else
                    moveConnectedColliders(componentValue);
            }
            else
            {
                if (transform.position.x <= minBorder.x)
                    transform.position = new Vector3(minBorder.x, transform.position.y, transform.position.z);
                else if (transform.position.x >= maxBorder.x)
                    transform.position = new Vector3(maxBorder.x, transform.position.y, transform.position.z);
                else
                    moveConnectedColliders(componentValue);
            }
        }
	}


	/// <summary>
	/// Moves each rider by the platform's own step; movingFactor_in is -1, 0 or 1.
	/// </summary>
	private void moveConnectedColliders(int movingFactor_in)
	{
		if (collidersOnPlatform.Count > 0)
		{
			for (int i = 0; i < collidersOnPlatform.Count; i++)
			{
				Collider2D newCollider = (Collider2D)collidersOnPlatform[i];
				Debug.Log(newCollider.name);

                // Colliders whose grandparent is named "bob" move only through the active "idle"
                // collider; every other rider must have a LevelItem on its grandparent. Riders are
                // carried along the platform's own axis.
                Vector3 step = isVerticalMoving ? new Vector3(0, speed * movingFactor_in / 100) : new Vector3(speed * movingFactor_in / 100, 0);
                if (newCollider.transform.parent.parent.name == "bob")
				{ 
					if (newCollider.name == "idle" && newCollider.gameObject.activeInHierarchy)
						newCollider.transform.parent.parent.position += step;
				}
				else
					newCollider.transform.parent.parent.GetComponent<LevelItem>().rigidbodyObject.transform.position += step;
			}
		}
	}

    /// <summary>
    /// Stops movement, destroys the "colliders" child, hands the remaining children to the parent
    /// so they outlive this object, then destroys it.
    /// </summary>
    protected void onLevelEnded(object sender_in)
	{
		StopCoroutine("movePlatform");
		if (transform.FindChild("colliders") != null)
			Destroy(transform.FindChild("colliders").gameObject);
		
		System.Collections.ArrayList children = new System.Collections.ArrayList();
		for (int i = 0; i < transform.childCount; i++)
		{
			children.Add(transform.GetChild(i).gameObject);
		}
		
		for (int i = 0; i < children.Count; i++)
		{
			((GameObject)children[i]).transform.parent = transform.parent;
		}
		Destroy(gameObject);		
	}
}
