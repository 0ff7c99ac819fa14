// Stand-in for Unity Analytics (old cloud plugin; not served by any registry): sends nothing, keeps each event.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		static string projectId;
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public static void StartSDK(string appId) { projectId = appId; }

		// Kept only once the SDK is started.
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (projectId != null) events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData)));
		}
	}
}
