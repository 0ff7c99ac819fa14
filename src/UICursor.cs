/*
 * Replaces the system pointer with an animated sprite on desktop players and editors. Start
 * registers the static instance and hides the system cursor. Each Update moves the sprite to the
 * pointer's world position and picks its animation from the touch zone under it.
 */
using UnityEngine;

public class UICursor : MonoBehaviour 
{
	public static UICursor cursorInstance;

	public SkeletonAnimation graphix;

	string currentState = "arrow";

	public static UICursor getI()
	{
		return cursorInstance;
	}

	void Start () 
	{
		cursorInstance = this;

		Screen.showCursor = false;

		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			gameObject.SetActive(true);
		}
		else
		{
			// On other platforms the object is deactivated, so Update stops running.
			gameObject.SetActive(false);
		}
	}

	void Update () 
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		// Hidden again on every frame, so the system cursor stays off.
		Screen.showCursor = false;

		Vector3 point3D = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition);

		transform.position = new Vector3(point3D.x, point3D.y, transform.position.z);

		checkObjectsUnderCursor();
	}

	void changeState(string stateName_in)
	{
		// Repeats are skipped so the animation isn't restarted every frame.
		if(stateName_in == currentState)
		{
			return;
		}

		currentState = stateName_in;

		graphix.AnimationName = stateName_in;
		graphix.Reset();
	}

	void checkObjectsUnderCursor()
	{
		Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(Input.mousePosition);

		RaycastHit[] hits;

		hits = Physics.RaycastAll(ray);

		bool isFoundTouchZone = false;

		if(hits.Length > 0)
		{
			Collider nearestObject = null;

			// Of all the hit colliders that carry a UI_TouchClickZone, the one with the smallest z
			// wins and supplies cursorState.
			for(int i = 0; i < hits.Length; i++)
			{
				if(nearestObject == null)
				{
					if(hits[i].collider.GetComponent<UI_TouchClickZone>() != null)
					{
						nearestObject = hits[i].collider;
					}
				}
				else
				{
					if(hits[i].collider.transform.position.z < nearestObject.transform.position.z)
					{
						if(hits[i].collider.GetComponent<UI_TouchClickZone>() != null)
						{
							nearestObject = hits[i].collider;
						}
					}
				}
			}

			if(nearestObject != null)
			{
				changeState(nearestObject.GetComponent<UI_TouchClickZone>().cursorState);
			}
			else
			{
				changeState("arrow");
			}

			// Set for any hit at all, so the branch below covers only the case of no hits.
			isFoundTouchZone = true;
		}

		if(!isFoundTouchZone)
		{
			changeState("arrow");
		}
	}
}
