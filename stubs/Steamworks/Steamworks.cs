// Stand-in for Steamworks.NET (not served by any registry): no Steam client; it keeps what the game asked of it.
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
		public static bool IsInitialized { get; private set; }
		public static int runCallbacksCount;
		public static bool Init() { return IsInitialized = initSucceeds; }
		// No Steam client here: a real app id would be relaunched through Steam; the invalid id 0 is not.
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return unOwnAppID.m_AppId != 0; }
		public static void RunCallbacks() { runCallbacksCount++; }
		public static void Shutdown() { IsInitialized = false; }
	}

	public static class SteamClient
	{
		public static SteamAPIWarningMessageHook_t warningHook;
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { warningHook = pFunction; }
	}

	public static class SteamUserStats
	{
		public static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		public static int storeStatsCount;
		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.IsInitialized) return false;
			achievements[pchName] = true;
			return true;
		}
		public static bool StoreStats()
		{
			if (!SteamAPI.IsInitialized) return false;
			storeStatsCount++;
			return true;
		}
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
