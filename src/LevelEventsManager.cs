/*
 * Holds serialized event names and parallel name and delay arrays; getDelayForEvent returns the
 * delay of the first matching name.
 */
using UnityEngine;

public class LevelEventsManager : MonoBehaviour
{
	[SerializeField]
	[HideInInspector]
	public string[] eventsList = new string[0];

	[HideInInspector]
	[SerializeField]
	public string[] delayNamesList = new string[0];

	[HideInInspector]
	[SerializeField]
	public float[] delayList = new float[0];

	// ---------------------
	
	public LevelEventsManager ()
	{
	
	}

	public float getDelayForEvent(string eventName_in)
	{
		// Stays 0 when the name is absent.
		var delay = 0f;

		for (var i = 0; i < delayNamesList.Length; ++i) {
			if (delayNamesList [i] == eventName_in) {
				delay = delayList [i];
				break;
			}
		}

		return delay;
	}
}
