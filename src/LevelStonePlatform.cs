/*
 * Makes a movable platform that starts moving when its "touch_zone" child is pressed, by hooking
 * the inherited toMove onto that tk2dUIItem's OnDown event after the base setup.
 */
using UnityEngine;

public class LevelStonePlatform : LevelMovablePlatform
{
	private tk2dUIItem touchZone;
	
	public override void configurate()
	{
		base.configurate();
		
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();		
		touchZone.OnDown += toMove;
	}
}
