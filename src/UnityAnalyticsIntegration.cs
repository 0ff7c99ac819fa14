using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour
{
	//This is what will be used for Unity Analytics
	const string projectId = "YOUR_UNITY_ANALYTICS_PROJECT_ID";
	public static bool isConnect;

	void Start()
	{
		connect ();
	}

	public static void CustomStringEvent(string customEventName, string tKey, string tValue)
	{
		try{
			// Connects lazily, so events sent before Start still start the SDK.
			if (!isConnect)
				connect ();
			
			//custom events can have parameters/values that you want to track
			Dictionary<string, object> eventValues = new Dictionary<string, object>
			{
				{ tKey, tValue}
			};

			UnityAnalytics.CustomEvent (customEventName, eventValues);
		}catch{
			Debug.Log ("Horrible things happened! UnityAnalyticsIntegration!!!");
		}
	}
	//добавлен метод, позваляющий непосредственно слать сообщения с созданным словарем
	public static void CustomEvent(string customEvent, IDictionary<string, object> dictData)
	{
		try{
			if (!isConnect)
				connect ();
			
			UnityAnalytics.CustomEvent (customEvent, dictData);

		}catch{
			Debug.Log ("Horrible things happened! UnityAnalyticsIntegration!!!");
		}
	}

	static void connect()
	{
		UnityAnalytics.StartSDK(projectId);
		// Set after StartSDK, so if it throws the flag stays false and the next event retries.
		isConnect = true;
	}
}
