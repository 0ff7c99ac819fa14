// Stand-in for Steamworks.NET (not served by any registry): no Steam client; it keeps the achievements set while signed in.
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public static class SteamAPI
	{
		public static bool initSucceeds;
		internal static bool initialized;
		public static bool Init() { return initialized = initSucceeds; }
		// No Steam client here: a real app id would be relaunched through Steam; the invalid id 0 is not.
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return unOwnAppID.m_AppId != 0; }
		public static void RunCallbacks() { }
		public static void Shutdown() { initialized = false; }
	}

	public static class SteamClient
	{
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { }
	}

	public static class SteamUserStats
	{
		public static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		public static void SetAchievement(string pchName)
		{
			if (SteamAPI.initialized) achievements[pchName] = true;
		}
		public static void StoreStats() { }
	}

	public static class Packsize
	{
		public static bool Test() { return true; }
	}

	public static class DllCheck
	{
		public static bool Test() { return true; }
	}
}
