/*
 * Relays Unity's 2D trigger and collision messages for its GameObject as C# events, so level
 * objects such as LevelAntArea and LevelAntiBubblesArea can react to a collider on a child object
 * without a script of their own there. Each handler raises its event only when at least one
 * subscriber exists.
 */
using UnityEngine;
using System;

public class ColliderExtension : MonoBehaviour
{
	public event Action< Collider2D > onColliderEnter_evnt;
	public event Action< Collider2D > onColliderExit_evnt;
	public event Action< Collider2D > onColliderStay_evnt;
	public event Action< Collider2D > onColliderOut_evnt;
	public event Action< Collider2D > onCollisionEnter_evnt;
	
	private void OnTriggerEnter2D(Collider2D collider_in)
	{
		if(onColliderEnter_evnt != null)
		{
			onColliderEnter_evnt(collider_in);
		}
	}
	
	private void OnTriggerExit2D(Collider2D collider_in)
	{
		if(onColliderExit_evnt != null)
		{
			onColliderExit_evnt(collider_in);
		}
	}
	
	private void OnTriggerStay2D(Collider2D collider_in)
	{
		if(onColliderStay_evnt != null)
		{
			onColliderStay_evnt(collider_in);
		}
	}
	
	private void OnColliderOut2D(Collider2D collider_in)
	{
		if(onColliderOut_evnt != null)
		{
			onColliderOut_evnt(collider_in);
		}
	}
	
	/// <summary>
	/// Collision subscribers receive only the other collider, not the contact data, so every event
	/// shares the Action&lt;Collider2D&gt; shape.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision_in)
	{
		if(onCollisionEnter_evnt != null)
		{
			onCollisionEnter_evnt(collision_in.collider);
		}
	}
}
