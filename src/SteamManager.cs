using UnityEngine;
using System;
using System.Text;
using Steamworks;

/// <summary>
/// Persistent singleton that initializes the Steam API, pumps its callbacks and shuts it down. With
/// isOfflineVersion set, every step is skipped and Initialized always reports false.
/// </summary>
class SteamManager : MonoBehaviour {
	// set to the game's Steam app id
	private const uint STEAM_APP_ID = 0;

	public bool isOfflineVersion = false;
	
	private static SteamManager s_instance;
	private static SteamManager Instance {
		get {
			// Touching Instance before any SteamManager exists creates one on a new GameObject,
			// and that object's Awake runs the initialization.
			return s_instance ?? new GameObject("SteamManager").AddComponent<SteamManager>();
		}
	}

	public static bool Initialized {
		get {
			if( Instance.isOfflineVersion ) { return false; }
			return Instance.m_bInitialized;
		}
	}
	
	private static void SteamAPIDebugTextHook( int nSeverity, StringBuilder pchDebugText) {
		Debug.LogWarning(pchDebugText);
	}

	bool m_bInitialized = false;
	SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	void Awake() {
		// A duplicate destroys itself, so only the first instance owns the Steam API.
		if (s_instance != null) {
			Destroy(gameObject);
			return;
		}
		s_instance = this;

		if( isOfflineVersion ) {
			return;
		}
		
		DontDestroyOnLoad(gameObject);

		if (!Packsize.Test())
		{
			Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		}

		if (!DllCheck.Test())
		{
			Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		}

		try {
			// Returns true when the game was not started through the Steam client. In that case
			// Steam relaunches the game, and this process must quit.
			if (SteamAPI.RestartAppIfNecessary(new AppId_t(STEAM_APP_ID)))
			{
				Application.Quit();
				return;
			}
		}
		catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurence of it.
			Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

			Application.Quit();
			return;
		}

		// Init fails when the Steam client is not running or the app id is not valid for this
		// user. Update and OnDestroy then skip all Steam calls.
		m_bInitialized = SteamAPI.Init();
		
		if (!m_bInitialized)
		{
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

			return;
		}
	}

	void OnEnable() {
		if( isOfflineVersion ) {
			return;
		}
		
		// Restores the instance after a script reload, which clears static fields but keeps the
		// component.
		if (s_instance == null) {
			s_instance = this;
		}
		
		if (!m_bInitialized) {
			return;
		}

		// Set up our callback to recieve warning messages from Steam.
		// You must launch with "-debug_steamapi" in the launch args to recieve warnings.
		if (m_SteamAPIWarningMessageHook == null) {
			// Set up our callback to recieve warning messages from Steam.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
	}

	void OnDestroy() {
		if (isOfflineVersion) {
			return;
		}
		
		// Only the owning instance shuts Steam down, so a destroyed duplicate cannot end the live
		// session.
		if (s_instance != this) {
			return;
		}
		
		s_instance = null;
		
		if (!m_bInitialized) {
			return;
		}
		
		SteamAPI.Shutdown();
	}
	
	/// <summary>
	/// Callbacks are delivered only while RunCallbacks is called, so this must run every frame.
	/// </summary>
	void Update() {
		if (isOfflineVersion) {
			return;
		}
		
		if (!m_bInitialized) {
			return;
		}
		
		// Run Steam client callbacks
		SteamAPI.RunCallbacks();
	}
}
