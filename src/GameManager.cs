/*
 * Boots the game and drives its lifecycle by calling named coroutine methods on a fixed set of
 * singleton managers in a fixed order. Each step is a ManagerAction, a manager type plus a method
 * name, which ExecuteManagerAction finds by reflection and runs as a coroutine on that manager. It
 * also shows the step as loading text and can send it as an analytics event. Awake and Start only
 * proceed once EnvironmentManager has initialized. Initialize then runs staged lists, and the
 * restart and mode switch methods run further lists. The initializing, initialized and restarting
 * flags keep runs from overlapping, and IsReady reports the result to other code.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Alvedex;

public class GameManager : MonoBehaviourSingleton<GameManager>
{
	/// <summary>
	/// Loaded from the game config during Initialize; if that load returns null, initialization
	/// halts.
	/// </summary>
	public GameConfig config { get; private set; }
	/// <summary>
	/// True only while Initialize is running; together with initialized it keeps Initialize from
	/// starting twice.
	/// </summary>
	public bool initializing { get; private set; }
	/// <summary>
	/// Set only at the very end of Initialize, after the start-menu wait, so IsReady stays false
	/// until that point.
	/// </summary>
	public bool initialized { get; private set; }
	/// <summary>
	/// Set by PreRestart or PreSwitchModeUIOnlyInternal and cleared at the end of SoftRestart or
	/// SwitchModeInternal. While it is true, IsReady returns false, mode switches are refused and
	/// restarts skip their PreRestart step.
	/// </summary>
	public bool restarting { get; private set; }
	/// <summary>
	/// Initialize yields once per frame while this is true; outside code can set it to hold the
	/// game back before initialized becomes true.
	/// </summary>
	public bool waitingForStart { get; set; }
	/// <summary>
	/// Set to Default by Initialize and changed afterwards only by the two SwitchMode methods;
	/// GetGameModeCommonProps reads it.
	/// </summary>
	public GameMode gameMode { get; private set; }
	
	/// <summary>
	/// PreInitializeUI instantiates one of these two prefabs, chosen by PlatformUtil.isWeb, when no
	/// UIManager exists yet.
	/// </summary>
	public Canvas webUIPrefab;
	public Canvas mobileUIPrefab;
	
	/// <summary>
	/// Added at runtime in Awake if not already set.
	/// </summary>
	protected KeyboardShortcuts m_keyboardShortcuts;
	
	/// <summary>
	/// Each name is turned into a string with ToString, both as the method name looked up by
	/// reflection on the manager and as part of the loading text key. Renaming a member here
	/// therefore changes which manager method gets called.
	/// </summary>
	private enum ManagerMethodName
	{
		None,
		PreInitialize,
		Initialize,
		PreReset,
		Reset,
		PreSwitchMode,
		SwitchMode
	}
	
	/// <summary>
	/// One step of a lifecycle list: which singleton manager to use, which of its methods to run,
	/// and whether finishing it sends a loading_ends analytics event.
	/// </summary>
	private class ManagerAction
	{
		public System.Type managerType;
		public ManagerMethodName methodName;
		public bool trackStat;
		
		public ManagerAction(System.Type managerType, ManagerMethodName methodName, bool trackStat = false)
		{
			this.managerType = managerType;
			this.methodName = methodName;
			this.trackStat = trackStat;
		}
	}
	
	/// <summary>
	/// EnvironmentManager is initialized first, and everything else here depends on it succeeding.
	/// If it did not, there is no logging or shortcut setup, and Start never begins Initialize.
	/// </summary>
	void Awake()
	{
		MonoBehaviourSingleton<EnvironmentManager>.instance.Initialize();
		
		if(MonoBehaviourSingleton<EnvironmentManager>.instance.initialized)
		{
			MonoBehaviourSingleton<LogManager>.instance.Initialize();
			MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":Awake");
			
			QualitySettingsHelper.DetectQualitySettings();
			
			// Keeps the device screen from dimming while the game runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			// This is for pc builds.
			if(m_keyboardShortcuts == null)
			{
				m_keyboardShortcuts = gameObject.AddComponent<KeyboardShortcuts>();
			}
			
			// Keeps Loom's object alive across scene loads, such as the reload of scene 0 in
			// HardRestart.
			GameObject.DontDestroyOnLoad(Loom.Current.GetComponent<Loom>());
		}
	}
	
	/// <summary>
	/// Uses the same EnvironmentManager gate as Awake. The FPS counter is added only when the
	/// stored flag is true, with false as the default when nothing is stored.
	/// </summary>
	void Start()
	{
		if(MonoBehaviourSingleton<EnvironmentManager>.instance.initialized)
		{
			if(LocalStorage.Get(LocalStorageConstants.FPS_COUNTER, false))
			{
				gameObject.AddComponent<FPSCounter>();
			}
			
			StartCoroutine(Initialize());
		}
	}
	
	/// <summary>
	/// Returns true only when a GameManager instance exists, has finished Initialize and is not
	/// restarting or switching mode. With no instance it warns and returns false.
	/// </summary>
	public static bool IsReady()
	{
		bool ready = false;
		
		if(MonoBehaviourSingleton<GameManager>.instance)
		{
			ready = MonoBehaviourSingleton<GameManager>.instance.initialized &&
					!MonoBehaviourSingleton<GameManager>.instance.restarting;
		}
		else
		{
			Debug.LogWarning(typeof(GameManager).Name + " instance not found.");
		}
		
		return ready;
	}
	
	/// <summary>
	/// Returns "regular" in Default mode and the active schedule name in UserEvent mode. If that
	/// name is null or empty it returns "no_event_active", and for any other mode an empty string.
	/// </summary>
	public string GetGameModeCommonProps()
	{
		string gameModeProp = string.Empty;
		
		if(gameMode == GameMode.Default)
		{
			gameModeProp = "regular";
		}
		else if(gameMode == GameMode.UserEvent)
		{
			// Get name of active event.
			string scheduleName = MonoBehaviourSingleton<UserEventManager>.instance.GetActivatedScheduleName();
			gameModeProp = !string.IsNullOrEmpty(scheduleName) ? scheduleName : "no_event_active";
		}
		
		return gameModeProp;
	}
	
	/// <summary>
	/// Returns null with a warning when no GameManager instance exists; config itself is also null
	/// until Initialize has loaded it.
	/// </summary>
	public static GameConfig GetConfig()
	{
		GameConfig config = null;
		
		if(MonoBehaviourSingleton<GameManager>.instance)
		{
			config = MonoBehaviourSingleton<GameManager>.instance.config;
		}
		else
		{
			Debug.LogWarning(typeof(GameManager).Name + " instance not found.");
		}
		
		return config;
	}
	
	/// <summary>
	/// Returns null, with a warning, whenever GetConfig yields no config.
	/// </summary>
	public static BigInteger GetDefaultGameStatDenominator()
	{
		BigInteger denominator = null;
		
		GameConfig config = GetConfig();
		if(config != null)
		{
			denominator = config.defaultGameStatDenominator;
		}
		else
		{
			Debug.LogWarning("Game config is not set.");
		}
		
		return denominator;
	}
	
	/// <summary>
	/// Finds the public static instance property, which FlattenHierarchy lets it take from the
	/// MonoBehaviourSingleton base class, then the public method by name. It calls that method with
	/// no arguments and runs the returned IEnumerator as a coroutine. If any piece is missing it
	/// only logs a warning and ends, so the surrounding list carries on.
	/// </summary>
	private IEnumerator InvokeMonoBehaviourSingletonInstanceMethod(System.Type instanceType, string methodName)
	{
		PropertyInfo instanceProperty = instanceType.GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
		if(instanceProperty != null)
		{
			MethodInfo method = instanceType.GetMethod(methodName);
			if(method != null)
			{
				MonoBehaviour instance = instanceProperty.GetValue(null, null) as MonoBehaviour;
				if(instance != null)
				{
					// Started on the target manager, so the coroutine belongs to that manager
					// rather than to GameManager.
					yield return instance.StartCoroutine(method.Invoke(instance, null) as IEnumerator);
				}
				else
				{
					Debug.LogWarning(instanceType.Name + " is not a " + typeof(MonoBehaviour).Name + ".");
				}
			}
			else
			{
				Debug.LogWarning(instanceType.Name + " does not have a " + methodName + " method.");
			}
		}
		else
		{
			Debug.LogWarning(instanceType.Name + " does not have an instance property.");
		}
	}
	
	private IEnumerator ExecuteManagerAction(ManagerAction action)
	{
		// A null action is skipped without any log.
		if(action != null)
		{
			string managerName = action.managerType.Name;
			string methodName = action.methodName.ToString();
			
			// For example, SessionManager with Initialize gives the key Initialize_SessionManager;
			// it is shown as loading text only once a UIManager exists.
			string localizationKey = string.Format("{0}_{1}", methodName, managerName);
			if(UIManager.instance != null)
			{
				UIManager.instance.SetLoadingText(localizationKey, null);
			}
			
			// Outside the editor the key is also logged, which leaves a trace of how far loading
			// got.
			if(!Application.isEditor)
			{
				Debug.Log(localizationKey);
			}
			
			yield return StartCoroutine(InvokeMonoBehaviourSingletonInstanceMethod(action.managerType, action.methodName.ToString()));
			
			if(action.trackStat)
			{
				// Read only after the step has finished, from TimeHelper.GetTimeSinceGameStart
				// rather than from a timer around this step. For the example above, loading_type
				// would be sessionmanager_initialize.
				int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
				string loadingType = action.managerType.Name.ToLower() + "_" + action.methodName.ToString().ToLower();
				Dictionary<string, object> eventProps = new Dictionary<string, object>() { { "load_time_ms", timeSinceStart }, { "loading_type", loadingType } };
				AnalyticsHelper.TrackEvent("loading_ends", eventProps);
			}
		}
	}

	/// <summary>
	/// Runs the actions strictly in list order, each one waiting for the previous one's coroutine
	/// to finish.
	/// </summary>
	private IEnumerator ExecuteManagerActions(IList<ManagerAction> actions)
	{
        foreach(ManagerAction action in actions)
		{
			yield return StartCoroutine(ExecuteManagerAction(action));
		}
	}

	/// <summary>
	/// Starts Initialize again; its guard turns a call made during or after initialization into a
	/// warning.
	/// </summary>
	void OnContentDownloaded()
	{
		StartCoroutine(Initialize());
	}
	
	/// <summary>
	/// Walks the startup stages in order. These are cache boot, loading the game config, UI
	/// pre-init, the pre-session managers, session and content download, manager pre-inits, and
	/// finally manager inits. Each list waits for the one before it, so every step sees all earlier
	/// steps completed.
	/// </summary>
	private IEnumerator Initialize()
	{
		if(!initializing && !initialized)
		{
			initializing = true;
			// The game always starts in Default mode; event mode is entered only through
			// SwitchModeToUserEvent.
			gameMode = GameMode.Default;
			
			List<ManagerAction> cacheBootActions = new List<ManagerAction>() {
				new ManagerAction(typeof(LocalizationManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(DownloadManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(AssetBundleManager), ManagerMethodName.PreInitialize, false)
			};
			
			yield return ExecuteManagerActions(cacheBootActions);
			
			config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<GameConfig>("config", "game", false);
			
			// StopAllCoroutines ends every coroutine started on this GameManager, this one
			// included, so initialization stops here. initializing stays true, so any later call
			// to Initialize only warns.
			if(config == null)
			{	
				StopAllCoroutines();
				yield return null;
			}
			
			yield return StartCoroutine(PreInitializeUI());
			
			List<ManagerAction> preSessionManagerActions = new List<ManagerAction>() {
				new ManagerAction(typeof(PerformanceManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(NotificationManager), ManagerMethodName.PreInitialize, false)
			};
			
			yield return ExecuteManagerActions(preSessionManagerActions);
			
			List<ManagerAction> resourceUpdateActions = new List<ManagerAction>() {
				new ManagerAction(typeof(SessionManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(SessionManager), ManagerMethodName.Initialize, true),
				new ManagerAction(typeof(DownloadManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(AssetBundleManager), ManagerMethodName.Initialize, false),
			};
			
			yield return ExecuteManagerActions(resourceUpdateActions);
			
			
			// Despite the list name, these pre-initializations run one at a time like every other
			// list.
			List<ManagerAction> parallelActions = new List<ManagerAction>() {
				new ManagerAction(typeof(PrefabManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(SpriteManager), ManagerMethodName.Initialize, false),
			
				new ManagerAction(typeof(UserEventManager), ManagerMethodName.PreInitialize, false),
				
				new ManagerAction(typeof(UserManager), ManagerMethodName.PreInitialize, false),
				
				new ManagerAction(typeof(InvestmentManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(UpgradeManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(EndorsementManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(SpellManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(CandidateManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(RetirementManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(TrophyManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(ItemManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(IAPManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(ShopManager), ManagerMethodName.PreInitialize, false),
				new ManagerAction(typeof(AdManager), ManagerMethodName.PreInitialize, false),
			};
			
			yield return ExecuteManagerActions(parallelActions);
			
			// Each manager's Initialize runs only after every PreInitialize above has finished.
			// UserEventManager, IAPManager and UIManager send loading_ends analytics.
			List<ManagerAction> postSessionManagerActions = new List<ManagerAction>() {
			
				new ManagerAction(typeof(UserEventManager), ManagerMethodName.Initialize, true),
				
				new ManagerAction(typeof(UserManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(GameplayStatManager), ManagerMethodName.Initialize, false),
			
				new ManagerAction(typeof(ResourceManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(InvestmentManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(UpgradeManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(EndorsementManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(SpellManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(CandidateManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(RetirementManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(TrophyManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(ItemManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(IAPManager), ManagerMethodName.Initialize, true),
				new ManagerAction(typeof(ShopManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(AdManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(IdleManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(FTUEManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(GameNewsManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(GameHelpManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(PFXManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(AudioManager), ManagerMethodName.Initialize, false),
				new ManagerAction(typeof(UIManager), ManagerMethodName.Initialize, true)
			};
			
			yield return ExecuteManagerActions(postSessionManagerActions);
			
			// On web builds, script run in the page sends the browser's user agent to
			// LogManager.SetBrowserAgent through SendMessage.
			if(PlatformUtil.isWeb)
			{
				Application.ExternalEval("kongregateUnitySupport.getUnityObject().SendMessage('LogManager','SetBrowserAgent', navigator.userAgent);");
			}
			
			// Do this stuff right before we go live.
			MonoBehaviourSingleton<PerformanceManager>.instance.InitializeTracking();
			AnalyticsHelper.TrackAppInitialized();
			
			// Players who have not finished the basic FTUE see the start menu before the wait
			// below.
			if(!MonoBehaviourSingleton<FTUEManager>.instance.isBasicFTUEFinished)
			{
				UIManager.instance.ShowStartMenu();
			}
			
			// Polled once per frame; initialized, and with it IsReady, stays false until
			// waitingForStart is cleared elsewhere.
			while(waitingForStart) { yield return null; }
			
			initializing = false;
			initialized = true;
			// Existing audio sources are turned on and the FTUE trigger runs only after the game
			// is marked initialized.
			MonoBehaviourSingleton<AudioManager>.instance.TurnOnExistingAudioSources();
			
			MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerBasicFTUE();
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initializing or initialized.");
		}
	}
	
	private void EditorStartupRoutines()
	{
		
		// DEBUG
		GameObject mrBot = GameObject.Find("MrBot");
		if(mrBot != null)
		{			
			mrBot.GetComponent<MrBot>().StartBot();
		}
		
	}
	
	private IEnumerator InitializeSessionManager()
	{
		yield return ExecuteManagerAction(new ManagerAction(typeof(SessionManager), ManagerMethodName.PreInitialize, false));
		yield return ExecuteManagerAction(new ManagerAction(typeof(SessionManager), ManagerMethodName.Initialize, true));
	}
	
	/// <summary>
	/// If no UIManager exists yet, spawns the web or mobile UI prefab and gives the copy the
	/// prefab's name, so it lacks Unity's (Clone) suffix. It then runs
	/// UIManager.PreInitialize(true). If there is still no UIManager it logs an error and stops
	/// every coroutine on GameManager, which also ends the calling Initialize.
	/// </summary>
	private IEnumerator PreInitializeUI()
	{
		if(!UIManager.instance)
		{
			GameObject uiPrefab = PlatformUtil.isWeb ? webUIPrefab.gameObject : mobileUIPrefab.gameObject;
			GameObject uiInstance = GameObject.Instantiate(uiPrefab) as GameObject;
			uiInstance.name = uiPrefab.name;
		}
		
		if(UIManager.instance)
		{
			// Do a full pre-init on initialization...So UI ready for first load of game...
			yield return UIManager.instance.StartCoroutine(UIManager.instance.PreInitialize(true));
		}
		else
		{
			Debug.LogError(typeof(UIManager).Name + " instance not found.");
			StopAllCoroutines();
			yield return null;
		}
	}
	
	/// <summary>
	/// Sets restarting and runs UIManager.PreReset; a second call while restarting only warns.
	/// Callers may run it themselves ahead of SoftRestart or HardRestart, which then skip it.
	/// </summary>
	public IEnumerator PreRestart()
	{
		if(!restarting)
		{
			restarting = true;
		
			List<ManagerAction> actions = new List<ManagerAction>() {
				new ManagerAction(typeof(UIManager), ManagerMethodName.PreReset, false)
			};
		
			yield return ExecuteManagerActions(actions);
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already restarting.");
		}
	}
	
	/// <summary>
	/// Resets the game managers in list order without reloading the scene, then clears restarting.
	/// With resetSession, SessionManager is reset first, ahead of LogManager.
	/// </summary>
	public IEnumerator SoftRestart(bool resetSession = false)
	{
		Debug.Log("SoftRestart");
		
		if(!restarting)
		{
			yield return StartCoroutine(PreRestart());
		}
		
		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":SoftRestart");
		
		List<ManagerAction> actions = new List<ManagerAction>() {
			new ManagerAction(typeof(LogManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(UserEventManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(UserManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(GameplayStatManager), ManagerMethodName.Reset, false),
			
			new ManagerAction(typeof(ResourceManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(InvestmentManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(UpgradeManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(EndorsementManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(SpellManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(CandidateManager), ManagerMethodName.Reset, false),
			
			new ManagerAction(typeof(ItemManager), ManagerMethodName.Reset, false),
			
			new ManagerAction(typeof(AdManager), ManagerMethodName.Reset, false),
			new ManagerAction(typeof(IdleManager), ManagerMethodName.Reset, false),
			
			new ManagerAction(typeof(UIManager), ManagerMethodName.Reset, false),
		};
		
		if(resetSession)
		{
			actions.Insert(0, new ManagerAction(typeof(SessionManager), ManagerMethodName.Reset, false));
		}
		
		yield return ExecuteManagerActions(actions);
		
		restarting = false;
	}
	
	/// <summary>
	/// With updateDLC, DownloadManager.Reset runs first. The method then destroys every singleton
	/// except LogManager and DownloadManager and loads build scene 0.
	/// </summary>
	public IEnumerator HardRestart(bool updateDLC = false)
	{
		Debug.Log("HardRestart");
		
		if(!restarting)
		{
			yield return StartCoroutine(PreRestart());
		}
		
		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":HardRestart");
		
		if(updateDLC)
		{
			List<ManagerAction> actions = new List<ManagerAction>() {
				new ManagerAction(typeof(DownloadManager), ManagerMethodName.Reset, false)
			};
			
			yield return ExecuteManagerActions(actions);
		}
		
		List<MonoBehaviour> exceptions = new List<MonoBehaviour>() {
			MonoBehaviourSingleton<LogManager>.instance,
			MonoBehaviourSingleton<DownloadManager>.instance
		};
		
		MonoBehaviourSingletons.DestroyAllInstances(true, exceptions);
		
		// Load initial scene.
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}
	
	/// <summary>
	/// Stops with a warning, before touching any state, when CanActivateEvent is false. Otherwise
	/// it blocks the UI, waits for any save already running, saves the user and waits for the save
	/// callback. Only after that does it activate the event and set gameMode, so the save is made
	/// under the previous mode. The manager PreSwitchMode and SwitchMode passes follow, and
	/// SwitchModeInternal clears restarting.
	/// </summary>
	public IEnumerator SwitchModeToUserEvent (string eventName)
	{
		UserEventManager userEventManager = MonoBehaviourSingleton<UserEventManager>.instance;
		
		if(!userEventManager.CanActivateEvent(eventName))
		{
			Debug.LogWarning(eventName + " cannot be activated.");
			yield break;
		}
		
		if(!restarting)
		{
			yield return StartCoroutine(PreSwitchModeUIOnlyInternal());
			
			UIManager.instance.SetLoadingText("SaveData_Default", null);
			
			// Checked once per frame end, so SaveUserImmediately is not called while an earlier
			// save is still in progress.
			while(MonoBehaviourSingleton<SessionManager>.instance.savingUser)
			{
				yield return new WaitForEndOfFrame();
			}
			
			bool userSaved = false;
			
			// The callback only flips a local flag; the loop below yields each frame until that
			// happens.
			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately(() => { userSaved = true; }, true);
			
			while(!userSaved)
			{
				yield return null;
			}
			
			Debug.Log("SwitchModeToUserEvent -> " + eventName);
			
			userEventManager.ActivateEvent(eventName);
			
			gameMode = GameMode.UserEvent;
			
			MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":SwitchModeToUserEvent:" + eventName);
			
			yield return StartCoroutine(PreSwitchModeInternal());
			
			yield return StartCoroutine(SwitchModeInternal());
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".SwitchModeToUserEvent: already restarting.");
		}
	}
	
	/// <summary>
	/// Follows the same sequence as SwitchModeToUserEvent, with DeactivateEvent in place of
	/// ActivateEvent. It does not wait for an earlier save to finish before saving.
	/// </summary>
	public IEnumerator SwitchModeToDefault ()
	{
		if(!restarting)
		{
			yield return StartCoroutine(PreSwitchModeUIOnlyInternal());
			
			UIManager.instance.SetLoadingText("SaveData_Default", null);
			
			// Save first.
			bool userSaved = false;
			
			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately(() => { userSaved = true; }, true);
			
			while(!userSaved)
			{
				yield return null;
			}
			
			Debug.Log("SwitchModeToDefault");
			
			MonoBehaviourSingleton<UserEventManager>.instance.DeactivateEvent();
			
			gameMode = GameMode.Default;
			
			MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":SwitchModeToDefault");
			
			yield return StartCoroutine(PreSwitchModeInternal());
			
			yield return StartCoroutine(SwitchModeInternal());
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".SwitchModeToDefault: already restarting.");
		}
	}
	
	/// <summary>
	/// Sets restarting, which PreSwitchModeInternal and SwitchModeInternal require, and runs only
	/// UIManager.PreSwitchMode.
	/// </summary>
	private IEnumerator PreSwitchModeUIOnlyInternal()
	{
		if(!restarting)
		{
			restarting = true;
			
			List<ManagerAction> actions = new List<ManagerAction>() {
				new ManagerAction(typeof(UIManager), ManagerMethodName.PreSwitchMode, false)
			};
			
			yield return ExecuteManagerActions(actions);
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".PreSwitchModeUIOnlyInternal: already restarting.");
		}
	}
	
	/// <summary>
	/// Only warns, and runs nothing, unless restarting is true.
	/// </summary>
	private IEnumerator PreSwitchModeInternal()
	{
		if(restarting)
		{
			List<ManagerAction> actions = new List<ManagerAction>() {
				new ManagerAction(typeof(InvestmentManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(UpgradeManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(EndorsementManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(SpellManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(CandidateManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(TrophyManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(ItemManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(ShopManager), ManagerMethodName.PreSwitchMode, false),
				new ManagerAction(typeof(AdManager), ManagerMethodName.PreSwitchMode, false),
			};
			
			yield return ExecuteManagerActions(actions);
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".PreSwitchModeInternal: not restarting.");
		}
	}
	
	/// <summary>
	/// Runs SwitchMode on each manager in order, UIManager last, then clears restarting to end the
	/// mode switch.
	/// </summary>
	private IEnumerator SwitchModeInternal()
	{
		if(restarting)
		{
			List<ManagerAction> actions = new List<ManagerAction>() {
				new ManagerAction(typeof(LogManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(UserEventManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(UserManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(GameplayStatManager), ManagerMethodName.SwitchMode, false),
				
				new ManagerAction(typeof(ResourceManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(InvestmentManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(UpgradeManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(EndorsementManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(SpellManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(CandidateManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(TrophyManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(ItemManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(ShopManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(AdManager), ManagerMethodName.SwitchMode, false),
				new ManagerAction(typeof(IdleManager), ManagerMethodName.SwitchMode, false),
				
				new ManagerAction(typeof(UIManager), ManagerMethodName.SwitchMode, false)
			};
			
			yield return ExecuteManagerActions(actions);
			
			restarting = false;
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".SwitchModeInternal: not restarting.");
		}
	}
}
