// Stand-in for Unity Analytics (old cloud plugin; not served by any registry): sends nothing, keeps each event.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized }

	public static class UnityAnalytics
	{
		public static string projectId;
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public static AnalyticsResult StartSDK(string appId)
		{
			projectId = appId;
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (projectId == null) return AnalyticsResult.NotInitialized;
			events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData)));
			return AnalyticsResult.Ok;
		}
	}
}
