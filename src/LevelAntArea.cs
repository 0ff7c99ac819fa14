/*
 * Turns a level area into a tap zone that sends its ant walking. configurate copies the size and
 * local position of the first child 2D collider into the 3D BoxCollider used for touch, disables
 * the 2D collider, and keeps the touch collider on only while the ant is active. A press walks the
 * ant to the touched point unless a solid collider occupies that spot.
 */
using UnityEngine;

public class LevelAntArea : LevelObject 
{
	[HideInInspector]
	public LevelAnt ant;
	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;
	
	private ColliderExtension colliderExtension;
	
	private BoxCollider touchCollider;
	
	private tk2dUIItem touchSensor;
	
	public override void configurate()
	{
		base.configurate();
		
		// Expects a sibling named "ant(Clone)", the name Unity gives an instantiated ant prefab.
		ant = transform.parent.FindChild("ant(Clone)").GetComponent<LevelAnt>();
		touchItemUtil = GetComponent<UI_TouchClickZone>();
		
		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		
		touchCollider = GetComponent<BoxCollider>();
		BoxCollider2D collider = colliderExtension.GetComponent<BoxCollider2D>();
		
		touchCollider.size = new Vector3(collider.size.x, collider.size.y, touchCollider.size.z);
		Debug.Log(colliderExtension.transform.position.x);
		touchCollider.center = new Vector3(colliderExtension.transform.localPosition.x, colliderExtension.transform.localPosition.y, touchCollider.center.z);
		// Disabled, the 2D collider stays out of physics and raycasts and serves only as a size
		// template.
		collider.enabled = false;
		
		// Called once with null to apply the starting state before subscribing.
		checkAntIsActive(null);
		ant.onActiveChanged += checkAntIsActive;
		
		touchSensor = GetComponent<tk2dUIItem>();
		touchSensor.OnDown += onMouseDown;
	}
	
	private void checkAntIsActive(LevelAnt ant_in)
	{
		GetComponent<BoxCollider>().enabled = ant.isActive;
	}
	
	private void onMouseDown()
	{
		if(checkForColliders())
			ant.go(Input.mousePosition);
	}
	
	private bool checkForColliders()
	{
		bool isTouchComplete = true;
		
		// The touch is moved to the ant's height, so the test checks the spot the ant would walk
		// to, not where the finger is.
		Vector2 point = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition);
		point = new Vector2(point.x, ant.transform.position.y);
        // A zero direction makes RaycastAll a point test that returns every collider containing
        // the point.
        RaycastHit2D[] results = Physics2D.RaycastAll(point, Vector2.zero);
        if (results.Length > 0)
        {
            for (int index = 0; index < results.Length; index++)
            {
                RaycastHit2D result = results[index];
                
                // Any non-trigger collider whose grandparent's name lacks "ground" rejects the
                // touch; ground pieces and triggers do not.
                if (result.collider != null && !result.collider.isTrigger && !result.collider.gameObject.transform.parent.parent.name.Contains("ground"))
                {
					isTouchComplete = false;
                }
            }
        }
		return isTouchComplete;
	}
}
