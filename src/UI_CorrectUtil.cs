/*
 * Pins this object's x and y to one of the nine named anchor children of the tk2dCamera while
 * keeping its own z. It does this once at Start, and again every frame when alwaysUpdate is set.
 */
using UnityEngine;

public class UI_CorrectUtil : MonoBehaviour {
	[HideInInspector]
	
	[SerializeField]
	private int numOfAnchor ;
	Vector2 lastResolution ;
	public bool alwaysUpdate = false ;
	/// <summary>
	/// numOfAnchor indexes this array and must be in 0..8. The camera needs a child named "Anchor
	/// (" plus that name plus ")".
	/// </summary>
	string[] anchorNames = new string[]{"LowerCenter", "LowerLeft",
		"LowerRight", "MiddleCenter", "MiddleLeft", "MiddleRight",
		"UpperCenter", "UpperLeft", "UpperRight" };

	// Use this for initialization
	void Start () {
		Vector3 anchor =  tk2dCamera.Instance.transform.FindChild("Anchor ("+ anchorNames[numOfAnchor] +")").position;
		transform.position = new Vector3(anchor.x, anchor.y, transform.position.z) ;
	}
	
	// Update is called once per frame
	void Update () {

		if (alwaysUpdate) {
			Vector3 anchor =  tk2dCamera.Instance.transform.FindChild("Anchor ("+ anchorNames[numOfAnchor] +")").position;
			transform.position = new Vector3(anchor.x, anchor.y, transform.position.z) ;
		}

	}
}
