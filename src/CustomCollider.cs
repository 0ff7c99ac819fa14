/*
 * Builds a 2D collider at runtime from the tk2d sprite on the same object. Awake adds either a box
 * sized to the sprite scale, when the sprite is named "square", or a circle, and gives it a
 * physics material; Start and every Update show the mesh only while the level's debug flag is on.
 */
using UnityEngine;

public class CustomCollider : MonoBehaviour
{
	[SerializeField]
	[HideInInspector]
	public bool isTrigger = false;
	public bool isDynamicMovable = false;
	
	void Awake()
	{
		configurate();
	}

	void Start () 
	{
		GetComponent<MeshRenderer>().enabled = LevelParams.getInstance().toShowDebug;
	}
	
	private void configurate()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if(sprite.CurrentSprite.name == "square")
		{
			gameObject.AddComponent<BoxCollider2D>();
			gameObject.GetComponent<BoxCollider2D>().size = new Vector2(sprite.scale.x, sprite.scale.y);
			gameObject.GetComponent<BoxCollider2D>().isTrigger = isTrigger;
		}
		else
		{
			gameObject.AddComponent<CircleCollider2D>();
			// The diameter equals the X scale, so a scale x of 2 gives radius 1.
			gameObject.GetComponent<CircleCollider2D>().radius = (sprite.scale.x / 2);
			gameObject.GetComponent<CircleCollider2D>().isTrigger = isTrigger;
		}
		
		Object mterialResourced = isDynamicMovable ? Resources.Load("physics/movable_dynamic") : Resources.Load("physics/all");
		
		// Instantiating the loaded material gives this collider its own copy instead of the shared
		// asset.
		gameObject.GetComponent<Collider2D>().sharedMaterial = Instantiate(mterialResourced) as PhysicsMaterial2D;
	}
	
	void Update () 
	{
		GetComponent<MeshRenderer>().enabled = LevelParams.getInstance().toShowDebug;
	}
}
