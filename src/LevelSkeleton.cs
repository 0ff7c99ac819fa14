using UnityEngine;

/// <summary>
/// Walking skeleton: go_moving sets it walking one way (-1 left, 1 right); a fireball burns it.
/// </summary>
public class LevelSkeleton : LevelObject
{
	public float speed = 1f;
	private int direction = 0;

	public void go_moving (int direction_in)
	{
		direction = direction_in;
	}

	void Update ()
	{
		if (direction != 0) {
			rigidbody2D.velocity = new Vector2 (speed * direction, rigidbody2D.velocity.y);
		}
	}

	public void fire ()
	{
		direction = 0;
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.isKinematic = true;
		var graphix = transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
		graphix.loop = false;
		graphix.AnimationName = "fire";
	}
}
