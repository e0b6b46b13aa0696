/*
 * Runs a player's session from start to restart. Initialize brings up KongregateManager and then
 * PlayFabManager, logs in, reads title data and server time, and then loads the user from PlayFab,
 * local storage or a default config and hands it to UserManager. While running, Update writes the
 * user back after a queued-save delay or on an auto-save period, and polls title data for app-down
 * and forced-update flags. Saves go to PlayFab when it is enabled and to local storage otherwise.
 * Errors, app-down and update prompts stop this component's coroutines and show a dialog that ends
 * in RestartSession. The static session id and initialized count last through Reset and
 * RestartSession.
 */
using PlayFab;
using System;
using System.Collections;
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.Events;

public class SessionManager : MonoBehaviourSingleton<SessionManager>
{
	/// <summary>
	/// Records where LoadUser found the current user, and feeds the loading text key "LoadData_"
	/// plus the value name.
	/// </summary>
	public enum LoadContext
	{
		None = 0,
		LocalStorage = 1,
		NewUser = 2,
		PlayFab = 3,
		PlayFabFromLocalStorage = 4,
	}

	/// <summary>
	/// GetGuid, SetLocalStorageUser and OnLinkKongregateSuccess use the same key strings as
	/// literals rather than these constants.
	/// </summary>
	protected const string GUID_LOCAL_STORAGE_KEY = "guid";

	protected const string USER_LOCAL_STORAGE_KEY = "user";

	/// <summary>
	/// Static so one id covers the whole process, through Reset and RestartSession.
	/// </summary>
	private static string staticSessionId;

	/// <summary>
	/// Counts completed Initialize runs in this process, so the session-start player event is
	/// written only on the first one.
	/// </summary>
	private static int staticInitializedCount;

	/// <summary>
	/// Set only while the PlayFab save coroutine runs; savingUser combines it with PlayFabManager's
	/// own pending flag.
	/// </summary>
	private bool m_savingUser;

	public bool initializing { get; private set; }

	public bool initialized { get; private set; }

	public bool resettingUser { get; private set; }

	public SessionConfig config { get; private set; }

	public SessionManager.LoadContext loadContext { get; private set; }

	public int savedAt { get; private set; }

	public float lastSaveTime { get; private set; }

	public float lastAutoSaveTime { get; private set; }

	/// <summary>
	/// Zero means no save is queued; SaveUser sets it and Update clears it when the queued save
	/// fires.
	/// </summary>
	public float lastSaveQueuedTime { get; private set; }

	public float lastTitleDataPollTime { get; private set; }

	/// <summary>
	/// Created on first read and then reused, so Awake and any later reader see the same value.
	/// </summary>
	public string sessionId
	{
		get
		{
			if (string.IsNullOrEmpty(staticSessionId))
			{
				staticSessionId = Guid.NewGuid().ToString();
			}
			return staticSessionId;
		}
	}

	private void Awake()
	{
		// Tags crash reports with the session id so reports from one run can be grouped.
		Fabric.Crashlytics.Crashlytics.SetKeyValue("sessionId", this.sessionId);
	}

	private void Update()
	{
		// Nothing saves or polls before Initialize finishes or while the game is not ready;
		// DisplayRestartAlert clears initialized to halt this loop.
		if (!this.initialized || !GameManager.IsReady())
		{
			return;
		}
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// A queued save takes the place of the auto-save on that frame, so the two never both
		// fire.
		if (this.lastSaveQueuedTime > 0f)
		{
			float queueSavePeriod = this.GetQueueSavePeriod();
			// Both deadlines must have passed, so a recent save of any kind holds the queued one
			// back. With period 5, SaveUser at t=100 and lastSaveTime 97, it fires once t passes
			// 105.
			if (queueSavePeriod > 0f && realtimeSinceStartup > this.lastSaveQueuedTime + queueSavePeriod && realtimeSinceStartup > this.lastSaveTime + queueSavePeriod)
			{
				this.lastSaveQueuedTime = 0f;
				this.SaveUserImmediately(null, false);
			}
		}
		else
		{
			float autoSavePeriod = this.GetAutoSavePeriod();
			// Same double deadline for the auto-save: period 60, lastAutoSaveTime 0 and
			// lastSaveTime 50 wait until t passes 110.
			if (autoSavePeriod > 0f && realtimeSinceStartup > this.lastAutoSaveTime + autoSavePeriod && realtimeSinceStartup > this.lastSaveTime + autoSavePeriod)
			{
				this.lastAutoSaveTime = realtimeSinceStartup;
				this.SaveUserImmediately(null, false);
			}
		}
		if (this.IsPlayFabManagerEnabled())
		{
			float titleDataPollPeriod = (this.config == null) ? 0f : this.config.pollTitleDataPeriod;
			// A null config or a zero period turns polling off; each poll asks the server again
			// and then rechecks the app-down and update flags.
			if (titleDataPollPeriod > 0f && realtimeSinceStartup > this.lastTitleDataPollTime + titleDataPollPeriod)
			{
				this.lastTitleDataPollTime = realtimeSinceStartup;
				base.StartCoroutine(this.RefreshTitleData(true));
			}
		}
	}

	private IEnumerator OnApplicationPause(bool pause)
	{
		if (!Alvedex.PlatformUtil.isEditor)
		{
			Debug.Log("OnApplicationPause " + pause);
		}
		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb("SessionManager:OnApplicationPause:" + pause);
		// On pause, idling is paused and the user is saved before the third-party agents pause, so
		// the save starts while the app is still in the foreground.
		if (pause)
		{
			if (MonoBehaviourSingleton<IdleManager>.instance.initialized)
			{
				MonoBehaviourSingleton<IdleManager>.instance.Pause();
			}
			if (this.initialized && GameManager.IsReady())
			{
				KongregateCommonPropsHelper.RefreshCommonPropsInPlayerPrefs();
				yield return base.StartCoroutine(this.SaveUserImmediatelyInternal(null, false));
			}
			MonoBehaviourSingleton<KongregateManager>.instance.Pause();
			Supersonic.Agent.onPause();
			yield return new WaitForFixedUpdate();
		}
		else
		{
			MonoBehaviourSingleton<KongregateManager>.instance.Resume();
			// serverTime above zero means an earlier fetch succeeded; with a request already
			// pending, a second one is not sent.
			if (this.IsPlayFabManagerEnabled() && MonoBehaviourSingleton<PlayFabManager>.instance.serverTime > 0 && !MonoBehaviourSingleton<PlayFabManager>.instance.isGetServerTimeRequestPending)
			{
				yield return base.StartCoroutine(this.RefreshServerTime());
			}
			if (MonoBehaviourSingleton<IdleManager>.instance.initialized)
			{
				MonoBehaviourSingleton<IdleManager>.instance.Unpause();
			}
			Supersonic.Agent.onResume();
			// Mute state is applied again from the stored user settings after resume.
			MonoBehaviourSingleton<AudioManager>.instance.MuteBGM(MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM);
			MonoBehaviourSingleton<AudioManager>.instance.MuteSFX(MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX);
		}
	}

	private IEnumerator OnApplicationQuit()
	{
		if (!Alvedex.PlatformUtil.isEditor)
		{
			Debug.Log("OnApplicationQuit");
		}
		// Saves only if a session and game are running, then waits a frame to give the save a
		// chance to go out before exit.
		if (this.initialized && GameManager.IsReady())
		{
			KongregateCommonPropsHelper.RefreshCommonPropsInPlayerPrefs();
			yield return base.StartCoroutine(this.SaveUserImmediatelyInternal(null, false));
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	public IEnumerator PreInitialize()
	{
		// The session config holds every save and poll period; if it is missing, the Get…Period
		// helpers return 0 and turn those timers off.
		this.config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<SessionConfig>("config", "session", false);
		if (this.config == null)
		{
			base.StopAllCoroutines();
			yield return null;
		}
		this.SetDirty();
		// Both managers are pre-initialized in order, each on its own component, and this
		// coroutine waits for each to finish.
		yield return MonoBehaviourSingleton<KongregateManager>.instance.StartCoroutine(MonoBehaviourSingleton<KongregateManager>.instance.PreInitialize());
		yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.PreInitialize());
		if (!Alvedex.PlatformUtil.isWeb)
		{
			PlatformBindings.AutoAuthenticateGameCenter();
		}
		yield return null;
		yield break;
	}

	public IEnumerator Initialize()
	{
		// Repeated calls while initializing or after success do nothing but yield once.
		if (!this.initializing && !this.initialized)
		{
			this.initializing = true;
			this.SetDirty();
			UIManager.instance.SetLoadingText("InitializeKongregate", null);
			yield return MonoBehaviourSingleton<KongregateManager>.instance.StartCoroutine(MonoBehaviourSingleton<KongregateManager>.instance.Initialize());
			// The auth-change listener is attached only when KongregateManager is ready; Reset
			// detaches it before Initialize runs again, so the handler is never attached twice.
			if (MonoBehaviourSingleton<KongregateManager>.instance.IsReady())
			{
				MonoBehaviourSingleton<KongregateManager>.instance.GameAuthChangedListeners += this.OnKongregateGameAuthChanged;
			}
			else if (!Alvedex.PlatformUtil.isEditor)
			{
				// Outside the editor a failed init shows the connection alert, whose
				// StopAllCoroutines ends this Initialize run here.
				yield return base.StartCoroutine(this.DisplayRestartAlert("ConnectionError", null));
			}
			this.SetDirty();
			UIManager.instance.SetLoadingText("InitializePlayFab", null);
			yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.Initialize());
			if (this.IsPlayFabManagerEnabled())
			{
				UIManager.instance.SetLoadingText("LoginPlayFab", null);
				// Guests log in with the GUID kept on the device, which is created on first use;
				// other users log in with their Kongregate id and token.
				if (MonoBehaviourSingleton<KongregateManager>.instance.isGuest)
				{
					yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.LoginWithCustomId(this.GetGuid(), true));
				}
				else
				{
					yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.LoginWithKongregate(MonoBehaviourSingleton<KongregateManager>.instance.userId.ToString(), MonoBehaviourSingleton<KongregateManager>.instance.authToken, true));
				}
				if (MonoBehaviourSingleton<PlayFabManager>.instance.loginError != null)
				{
					// An invalid Kongregate token also opens the registration box before the error
					// alert or restart.
					if (MonoBehaviourSingleton<PlayFabManager>.instance.loginError.Error == PlayFabErrorCode.InvalidKongregateToken)
					{
						MonoBehaviourSingleton<KongregateManager>.instance.ShowRegistrationBox();
					}
					yield return base.StartCoroutine(this.HandlePlayFabError(MonoBehaviourSingleton<PlayFabManager>.instance.loginError));
				}
				if (SessionManager.staticInitializedCount == 0)
				{
					MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_started_session", null, default(DateTime));
				}
				// Resetting the poll clock here makes Update wait one full period before its first
				// poll, since title data was just read.
				this.lastTitleDataPollTime = Time.realtimeSinceStartup;
				// false means no new request: the titleData PlayFabManager already holds is
				// checked for app-down and update flags.
				yield return base.StartCoroutine(this.RefreshTitleData(false));
				yield return base.StartCoroutine(this.RefreshServerTime());
			}
			else
			{
				// Without PlayFab the device clock is used, so GetDefaultUser still has a time for
				// the new user's timers.
				MonoBehaviourSingleton<TimeManager>.instance.serverTime = TimeUtil.GetDeviceTime();
			}
			this.SetDirty();
			// Server time must be set first, because a new user's createdAt and lastIdle come from
			// TimeManager.serverTime. No user data request is sent here; the data PlayFabManager
			// already holds is used.
			yield return base.StartCoroutine(this.LoadUser(false));
			MonoBehaviourSingleton<KongregateManager>.instance.SetUserProp("local_notifs_enabled", MonoBehaviourSingleton<NotificationManager>.instance.AreLocalNotificationsEnabled());
			// initialized is set before initializing is cleared, so the guard in LoadUser and
			// SaveUserImmediatelyInternal holds at every point in between.
			this.initialized = true;
			this.initializing = false;
			SessionManager.staticInitializedCount++;
			this.SetDirty();
		}
		yield return null;
		yield break;
	}

	/// <summary>
	/// Clears the save timers and both managers, then runs Initialize again from the start.
	/// </summary>
	public IEnumerator Reset()
	{
		this.initialized = false;
		this.initializing = false;
		this.loadContext = SessionManager.LoadContext.None;
		this.savedAt = 0;
		this.lastSaveTime = 0f;
		this.lastAutoSaveTime = 0f;
		this.lastSaveQueuedTime = 0f;
		// Detaching here keeps the subscription in Initialize from adding a second copy of the
		// handler.
		MonoBehaviourSingleton<KongregateManager>.instance.GameAuthChangedListeners -= this.OnKongregateGameAuthChanged;
		MonoBehaviourSingleton<KongregateManager>.instance.Reset();
		MonoBehaviourSingleton<PlayFabManager>.instance.Reset();
		yield return null;
		yield return base.StartCoroutine(this.Initialize());
		yield break;
	}

	/// <summary>
	/// Clears the flags first, so any code that checks them after the stop sees no session running.
	/// </summary>
	public void RestartSession()
	{
		this.initialized = false;
		this.initializing = false;
		// A save or reset cut off by the stop below is over.
		this.m_savingUser = false;
		this.resettingUser = false;
		// Coroutines on all three components stop, ending any pending login, fetch or save before
		// the user is cleared.
		base.StopAllCoroutines();
		MonoBehaviourSingleton<KongregateManager>.instance.StopAllCoroutines();
		MonoBehaviourSingleton<PlayFabManager>.instance.StopAllCoroutines();
		MonoBehaviourSingleton<UserManager>.instance.SetUser(null);
		// An initialized game gets a soft restart; otherwise a hard restart.
		if (MonoBehaviourSingleton<GameManager>.instance.initialized)
		{
			MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.SoftRestart(true));
		}
		else
		{
			MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.HardRestart(false));
		}
	}

	/// <summary>
	/// Outside the editor this is always true; in the editor it follows
	/// PlayFabManager.enableInEditor.
	/// </summary>
	public bool IsPlayFabManagerEnabled()
	{
		return !Alvedex.PlatformUtil.isEditor || MonoBehaviourSingleton<PlayFabManager>.instance.enableInEditor;
	}

	public UserModel GetDefaultUser()
	{
		// Returns null when the config has no default user; LoadUser then leaves loadContext as it
		// was.
		UserModel userModel = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<UserModel>("users", "default_new_user", false);
		if (userModel != null)
		{
			// Works on the result of Clone rather than the config object, then replaces its timers
			// with both set to the current server time.
			userModel = (userModel.Clone() as UserModel);
			int serverTime = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
			userModel.timers = new Dictionary<string, int>
			{
				{
					"createdAt",
					serverTime
				},
				{
					"lastIdle",
					serverTime
				}
			};
		}
		return userModel;
	}

	public string GetGuid()
	{
		// The first call stores a new GUID; later calls return it until OnLinkKongregateSuccess
		// clears the key.
		string guid = LocalStorage.Get("guid", null);
		if (string.IsNullOrEmpty(guid))
		{
			guid = Guid.NewGuid().ToString();
			LocalStorage.Set("guid", guid, true);
		}
		return guid;
	}

	public float GetAutoSavePeriod()
	{
		float result = 0f;
		if (this.config != null)
		{
			// Web builds use their own auto-save period; a null config gives 0, which Update
			// treats as auto-save off.
			result = ((!Alvedex.PlatformUtil.isWeb) ? this.config.autoSavePeriod : this.config.autoSavePeriodWeb);
		}
		return result;
	}

	public float GetQueueSavePeriod()
	{
		float result = 0f;
		if (this.config != null)
		{
			result = this.config.queueSavePeriod;
		}
		return result;
	}

	public float GetTimeRemainingUntilAutoSave()
	{
		float result = 0f;
		float autoSavePeriod = this.GetAutoSavePeriod();
		// Only counts down while no save is queued, since Update runs the queued save instead at
		// that time.
		if (autoSavePeriod > 0f && this.lastSaveQueuedTime == 0f)
		{
			float realtimeSinceStartup = Time.realtimeSinceStartup;
			// The later of the two deadlines wins, matching the two checks in Update; the result
			// can be negative while Update is held back.
			result = Mathf.Max(this.lastAutoSaveTime + autoSavePeriod - realtimeSinceStartup, this.lastSaveTime + autoSavePeriod - realtimeSinceStartup);
		}
		return result;
	}

	public float GetTimeRemainingUntilQueueSave()
	{
		float result = 0f;
		float queueSavePeriod = this.GetQueueSavePeriod();
		// Returns 0 when no save is queued or queued saves are turned off.
		if (queueSavePeriod > 0f && this.lastSaveQueuedTime > 0f)
		{
			float realtimeSinceStartup = Time.realtimeSinceStartup;
			result = Mathf.Max(this.lastSaveQueuedTime + queueSavePeriod - realtimeSinceStartup, this.lastSaveTime + queueSavePeriod - realtimeSinceStartup);
		}
		return result;
	}

	public float GetTimeSinceLastSave()
	{
		float result = 0f;
		// Gives 0 until the first save of this session.
		if (this.lastSaveTime > 0f)
		{
			result = Time.realtimeSinceStartup - this.lastSaveTime;
		}
		return result;
	}

	private IEnumerator RefreshTitleData(bool sendRequest = true)
	{
		if (sendRequest)
		{
			// The error is passed on, but the app-down and update checks below still run on
			// whatever titleData holds.
			yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.GetTitleData());
			if (MonoBehaviourSingleton<PlayFabManager>.instance.getTitleDataError != null)
			{
				yield return base.StartCoroutine(this.HandlePlayFabError(MonoBehaviourSingleton<PlayFabManager>.instance.getTitleDataError));
			}
		}
		yield return base.StartCoroutine(this.CheckAppDown(MonoBehaviourSingleton<PlayFabManager>.instance.titleData));
		yield return base.StartCoroutine(this.CheckAppUpdate(MonoBehaviourSingleton<PlayFabManager>.instance.titleData));
		yield break;
	}

	private IEnumerator RefreshServerTime()
	{
		yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.GetServerTime());
		// A positive time is copied to TimeManager. Zero or less with no error is logged, and
		// HandlePlayFabError then gets null, which leads to the connection alert.
		if (MonoBehaviourSingleton<PlayFabManager>.instance.serverTime > 0)
		{
			MonoBehaviourSingleton<TimeManager>.instance.serverTime = MonoBehaviourSingleton<PlayFabManager>.instance.serverTime;
		}
		else
		{
			if (MonoBehaviourSingleton<PlayFabManager>.instance.getServerTimeError == null)
			{
				Debug.LogError("Server time is invalid.");
			}
			yield return base.StartCoroutine(this.HandlePlayFabError(MonoBehaviourSingleton<PlayFabManager>.instance.getServerTimeError));
		}
		yield break;
	}

	/// <summary>
	/// Fires once: it unsubscribes itself, so notifications are scheduled again only after LoadUser
	/// subscribes again.
	/// </summary>
	public void OnLocalizationUpdated()
	{
		this.ScheduleLocalNotifications();
		LocalizationManager.OnLocalizationUpdated -= this.OnLocalizationUpdated;
	}

	private IEnumerator LoadUser(bool sendRequest = true)
	{
		// Runs during Initialize too, as initializing is already true at that point.
		if (this.initialized || this.initializing)
		{
			UserModel user = null;
			if (this.IsPlayFabManagerEnabled())
			{
				if (sendRequest)
				{
					// Started on this component, unlike other PlayFab calls, so StopAllCoroutines
					// here also stops the request.
					yield return base.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.GetUserData());
					if (MonoBehaviourSingleton<PlayFabManager>.instance.getUserDataError != null)
					{
						yield return base.StartCoroutine(this.HandlePlayFabError(MonoBehaviourSingleton<PlayFabManager>.instance.getUserDataError));
					}
				}
				user = UserModel.UnPack(MonoBehaviourSingleton<PlayFabManager>.instance.userData);
				if (user != null)
				{
					this.loadContext = SessionManager.LoadContext.PlayFab;
				}
			}
			else
			{
				user = UserModel.Deserialize(this.GetLocalStorageUser());
				if (user != null)
				{
					this.loadContext = SessionManager.LoadContext.LocalStorage;
				}
			}
			// Fallback when the stored data is missing or does not parse: the default user from
			// config, marked NewUser.
			if (user == null)
			{
				user = this.GetDefaultUser();
				if (user != null)
				{
					this.loadContext = SessionManager.LoadContext.NewUser;
				}
			}
			if (this.initializing)
			{
				UIManager.instance.SetLoadingText("LoadData_" + this.loadContext.ToString(), null);
			}
			MonoBehaviourSingleton<UserManager>.instance.SetUser(user);
			// A new user is saved at once with forceSave, because GameManager may not be ready
			// yet. Returning users wait for localization before notifications are scheduled.
			if (this.loadContext == SessionManager.LoadContext.NewUser)
			{
				yield return base.StartCoroutine(this.SaveUserImmediatelyInternal(null, true));
			}
			else
			{
				LocalizationManager.OnLocalizationUpdated += this.OnLocalizationUpdated;
			}
			yield return null;
		}
		else
		{
			Debug.LogWarning(base.GetType().Name + " has not been initialized yet.");
		}
		yield break;
	}

	/// <summary>
	/// Stamps both the real-time clock used by the save timers and the server time kept as savedAt.
	/// </summary>
	private void SetLastSaveTime()
	{
		this.lastSaveTime = Time.realtimeSinceStartup;
		this.savedAt = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
		MonoBehaviourSingleton<TimeManager>.instance.SetGlobalSavedAtTime(this.savedAt);
		this.SetDirty();
	}

	/// <summary>
	/// Also true while any PlayFab user-data update is pending, including one not started by this
	/// class.
	/// </summary>
	public bool savingUser
	{
		get
		{
			return this.m_savingUser || (this.IsPlayFabManagerEnabled() && MonoBehaviourSingleton<PlayFabManager>.instance.isUpdateUserDataRequestPending);
		}
	}

	/// <summary>
	/// Only queues: each call moves the deadline, so with period 5, calls at t=100 and t=103 save
	/// once after t=108.
	/// </summary>
	public void SaveUser()
	{
		this.lastSaveQueuedTime = Time.realtimeSinceStartup;
		this.SetDirty();
	}

	/// <summary>
	/// Fire and forget; the callback runs only after a save succeeds.
	/// </summary>
	public void SaveUserImmediately(UnityAction successCallback = null, bool forceSave = false)
	{
		base.StartCoroutine(this.SaveUserImmediatelyInternal(successCallback, forceSave));
	}

	private IEnumerator SaveUserImmediatelyInternal(UnityAction successCallback = null, bool forceSave = false)
	{
		// LoadUser saves a new user while Initialize is still running.
		if (this.initialized || this.initializing)
		{
			// forceSave skips only the game-ready check, not the session check.
			if (forceSave || GameManager.IsReady())
			{
				UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(true);
				if (user != null)
				{
					if (this.IsPlayFabManagerEnabled())
					{
						if (!MonoBehaviourSingleton<PlayFabManager>.instance.isUpdateUserDataRequestPending)
						{
							// m_savingUser is set before the request and cleared after it
							// finishes, whether it succeeds or fails.
							this.m_savingUser = true;
							this.SetLastSaveTime();
							Dictionary<string, string> packedUser = UserModel.Pack(user);
							if (packedUser != null)
							{
								// The active event's user model is stored as one more entry, keyed
								// by its schedule name, next to the packed user data.
								if (MonoBehaviourSingleton<UserEventManager>.instance.HasActivatedEvent())
								{
									string activatedScheduleName = MonoBehaviourSingleton<UserEventManager>.instance.GetActivatedScheduleName();
									UserModel activatedEventUserModel = MonoBehaviourSingleton<UserEventManager>.instance.GetActivatedEventUserModel();
									if (!string.IsNullOrEmpty(activatedScheduleName) && activatedEventUserModel != null)
									{
										string serializedEventUser = UserModel.Serialize(activatedEventUserModel);
										packedUser.Add(activatedScheduleName, serializedEventUser);
									}
								}
							}
							yield return MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.UpdateUserData(packedUser));
							if (MonoBehaviourSingleton<PlayFabManager>.instance.updateUserDataError != null)
							{
								// On error the callback is skipped; HandlePlayFabError may restart
								// the session, which ends this coroutine.
								yield return base.StartCoroutine(this.HandlePlayFabError(MonoBehaviourSingleton<PlayFabManager>.instance.updateUserDataError));
							}
							else if (successCallback != null)
							{
								successCallback();
							}
							this.m_savingUser = false;
							// Notification timing depends on state that was just saved, so it is
							// scheduled again after each PlayFab save.
							this.ScheduleLocalNotifications();
						}
						else if (successCallback == null)
						{
							// With no callback waiting, the save is queued and Update sends it
							// after the queue period.
							this.SaveUser();
						}
						else
						{
							// A caller that waits for its callback gets this save once the pending
							// update is done.
							while (MonoBehaviourSingleton<PlayFabManager>.instance.isUpdateUserDataRequestPending)
							{
								yield return null;
							}
							yield return base.StartCoroutine(this.SaveUserImmediatelyInternal(successCallback, forceSave));
						}
					}
					else
					{
						// The local storage path has no pending-request check and finishes at
						// once.
						this.SetLastSaveTime();
						string serializedUser = UserModel.Serialize(user);
						this.SetLocalStorageUser(serializedUser);
						if (successCallback != null)
						{
							successCallback();
						}
					}
				}
				else
				{
					Debug.LogWarning("Cannot save user; user is null.");
				}
				yield break;
			}
		}
		// Also reached when the session is initialized but the game is not ready and forceSave is
		// false.
		Debug.LogWarning(base.GetType().Name + " has not been initialized yet.");
		yield break;
	}

	public void ResetUser()
	{
		// resettingUser is cleared only in OnResetUserSaved or RestartSession, so a reset whose
		// save fails stays blocked until the session restarts.
		if (this.resettingUser)
		{
			Debug.LogWarning("User reset already in progress");
			return;
		}
		this.resettingUser = true;
		// The flag is set before the coroutine starts, so a second call in the same frame is
		// refused.
		base.StartCoroutine(this.ResetUserInternal());
		this.SetDirty();
	}

	private IEnumerator ResetUserInternal()
	{
		yield return MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.PreRestart());
		UserModel user = this.GetDefaultUser();
		MonoBehaviourSingleton<UserManager>.instance.SetUser(user);
		MonoBehaviourSingleton<GameNewsManager>.instance.MarkNewsAsSeen();
		MonoBehaviourSingleton<UserEventManager>.instance.ResetAllEventUserModels();
		// forceSave lets the save run whether or not GameManager.IsReady is true. The callback
		// makes the PlayFab path wait for a pending update rather than queue the save.
		this.SaveUserImmediately(new UnityAction(this.OnResetUserSaved), true);
		yield break;
	}

	private void OnResetUserSaved()
	{
		// The hard restart starts before the flag is cleared, so no new reset can start in
		// between.
		MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.HardRestart(false));
		this.resettingUser = false;
		this.SetDirty();
	}

	private string GetLocalStorageUser()
	{
		return LocalStorage.Get("user", null);
	}

	private void SetLocalStorageUser(string serializedUser)
	{
		// Logging is skipped in the editor, but the write happens on every platform.
		if (!Alvedex.PlatformUtil.isEditor)
		{
			Debug.Log("Saved to LocalStorage.");
		}
		LocalStorage.Set("user", serializedUser, true);
	}

	public IEnumerator DisplayRestartAlert(string alertKey, Dictionary<string, string> replacements = null)
	{
		// Clearing the flags halts Update's saving and polling while the alert is up.
		this.initialized = false;
		this.initializing = false;
		yield return MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.PreRestart());
		// Closing the dialog is the only way forward; it calls RestartSession.
		DialogHelper.DisplayAlert(alertKey, replacements, new UnityAction(this.OnRestartAlertClose));
		// Stops every coroutine on this component, including the Initialize, save or poll chain
		// that waited on this alert, so nothing past it runs.
		base.StopAllCoroutines();
		yield return null;
		yield break;
	}

	private void OnRestartAlertClose()
	{
		this.RestartSession();
	}

	public IEnumerator CheckAppDown(Dictionary<string, string> titleData)
	{
		if (titleData != null)
		{
			string appDown;
			// The flag must be a string Convert.ToBoolean accepts, such as "true"; any other text
			// makes it throw.
			if (titleData.TryGetValue("AppDown", out appDown) && appDown != null && Convert.ToBoolean(appDown))
			{
				yield return base.StartCoroutine(this.DisplayRestartAlert("AppDown", null));
			}
		}
		yield break;
	}

	public IEnumerator CheckAppUpdate(Dictionary<string, string> titleData)
	{
		if (titleData != null)
		{
			string clientVersionJson;
			// Expected shape: a JSON object keyed by platform name, each holding "version" and an
			// optional "url".
			if (titleData.TryGetValue("ClientVersion", out clientVersionJson) && clientVersionJson != null)
			{
				Dictionary<string, Dictionary<string, string>> versionConfigs = null;
				// Bad JSON is logged and the check is skipped, so bad title data never blocks the
				// game.
				try
				{
					versionConfigs = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(clientVersionJson);
				}
				catch (Exception)
				{
					Debug.LogError("Failed to deserialize ClientVersion.");
				}
				if (versionConfigs != null)
				{
					// Looks up the entry for the running platform; a platform with no entry or an
					// empty version skips the check.
					string platform = Alvedex.SystemInfoHelper.platform.ToString();
					Dictionary<string, string> platformVersionConfig = null;
					string requiredVersion = null;
					if (versionConfigs.TryGetValue(platform, out platformVersionConfig) && platformVersionConfig != null && platformVersionConfig.TryGetValue("version", out requiredVersion) && !string.IsNullOrEmpty(requiredVersion))
					{
						string currentVersion = Alvedex.SystemInfoHelper.bundleVersion;
						// The alert shows when MeetsOrExceedsVersion returns false for the
						// required version and the bundle version.
						if (!Alvedex.VersionUtil.MeetsOrExceedsVersion(requiredVersion, currentVersion))
						{
							string url = string.Empty;
							// A missing url leaves url null, as TryGetValue sets the out value to
							// its default.
							platformVersionConfig.TryGetValue("url", out url);
							yield return base.StartCoroutine(this.DisplayAppUpdateAlert(requiredVersion, url));
						}
					}
				}
			}
		}
		yield break;
	}

	public IEnumerator DisplayAppUpdateAlert(string version, string url)
	{
		this.initialized = false;
		this.initializing = false;
		yield return MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.PreRestart());
		DialogHelper.DisplayAlert("AppUpdate", new Dictionary<string, string>
		{
			{
				"version",
				version
			},
			{
				"url",
				url
			}
		}, delegate
		{
			// Web builds send the top-level page to the URL through JavaScript; other builds open
			// it in the system browser.
			if (Alvedex.PlatformUtil.isWeb)
			{
				Application.ExternalEval(string.Format("top.location = '{0}';", url));
			}
			else
			{
				Application.OpenURL(url);
			}
			// The alert is shown again after each press, so the player cannot go back to the game
			// without updating.
			base.StartCoroutine(this.DisplayAppUpdateAlert(version, url));
		});
		base.StopAllCoroutines();
		yield return null;
		yield break;
	}

	public IEnumerator HandlePlayFabError(PlayFabError error)
	{
		// Bad or expired auth restarts straight away so login runs again. Any other error,
		// including null, shows the connection alert.
		if (error != null && (error.Error == PlayFabErrorCode.InvalidTicket || error.Error == PlayFabErrorCode.ExpiredAuthToken))
		{
			this.RestartSession();
		}
		else
		{
			yield return base.StartCoroutine(this.DisplayRestartAlert("ConnectionError", null));
		}
		yield break;
	}

	private void OnKongregateGameAuthChanged()
	{
		if (!Alvedex.PlatformUtil.isEditor)
		{
			Debug.Log("OnKongregateGameAuthChanged");
		}
		switch (MonoBehaviourSingleton<PlayFabManager>.instance.authContext)
		{
		// A custom-id account whose player has just signed in gets its Kongregate identity linked
		// to it.
		case PlayFabManager.AuthContext.CustomId:
			if (!MonoBehaviourSingleton<KongregateManager>.instance.isGuest)
			{
				if (!MonoBehaviourSingleton<PlayFabManager>.instance.isLinkRequestPending)
				{
					MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.LinkKongregate(MonoBehaviourSingleton<KongregateManager>.instance.userId.ToString(), MonoBehaviourSingleton<KongregateManager>.instance.authToken, new UnityAction(this.OnLinkKongregateSuccess), new UnityAction<PlayFabError>(this.OnLinkKongregateError)));
				}
				else
				{
					Debug.LogWarning("Link request is pending.");
				}
			}
			else
			{
				Debug.LogWarning("Auth changed but user is still a guest.");
			}
			break;
		// An account already on Kongregate auth restarts the session to log in with the new
		// credentials.
		case PlayFabManager.AuthContext.Kongregate:
			this.RestartSession();
			break;
		}
	}

	private void OnLinkKongregateSuccess()
	{
		if (!Alvedex.PlatformUtil.isEditor)
		{
			Debug.Log("OnLinkKongregateSuccess");
		}
		// After linking, the custom id is unlinked and the stored GUID removed, so a later guest
		// login gets a new GUID.
		MonoBehaviourSingleton<PlayFabManager>.instance.StartCoroutine(MonoBehaviourSingleton<PlayFabManager>.instance.UnlinkCustomId(MonoBehaviourSingleton<PlayFabManager>.instance.customId));
		LocalStorage.Set("guid", null, true);
	}

	private void OnLinkKongregateError(PlayFabError error)
	{
		if (!Alvedex.PlatformUtil.isEditor)
		{
			Debug.Log("OnLinkKongregateError " + error.Error);
		}
		// An already-linked account is not merged; the session restarts and logs in again.
		if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
		{
			this.RestartSession();
		}
		else
		{
			base.StartCoroutine(this.HandlePlayFabError(error));
		}
	}

	private void ScheduleLocalNotifications()
	{
		// No notifications are scheduled while a purchase is pending.
		if (!MonoBehaviourSingleton<IAPManager>.instance.HasPendingPurchase())
		{
			List<LocalNotificationModel> notifications = new List<LocalNotificationModel>();
			int minute = 60;
			int hour = minute * 60;
			int day = hour * 24;
			if (MonoBehaviourSingleton<ShopManager>.instance.initialized)
			{
				List<ShopItemConfig> activeShopItemConfigs = MonoBehaviourSingleton<ShopManager>.instance.GetActiveShopItemConfigs();
				if (activeShopItemConfigs != null)
				{
					foreach (ShopItemConfig shopItemConfig in activeShopItemConfigs)
					{
						// Only items with a localized notification text are considered.
						string textKey = "ShopItemNotification_" + shopItemConfig.name;
						if (MonoBehaviourSingleton<LocalizationManager>.instance.HasText(textKey))
						{
							List<Dictionary<string, object>> shopItemPrereqs = MonoBehaviourSingleton<ShopManager>.instance.GetShopItemPrereqs(shopItemConfig);
							List<Dictionary<string, object>> prerequisites = Alvedex.PrerequisiteHelper.GetPrerequisites(shopItemPrereqs, "timer");
							if (prerequisites != null)
							{
								foreach (Dictionary<string, object> prerequisite in prerequisites)
								{
									// Only the first timer prerequisite not yet completed is used
									// for each item; the break below ends the loop there.
									bool completed = Alvedex.DictParserUtil.ParseBool(prerequisite);
									if (!completed)
									{
										string timerName = Alvedex.DictParserUtil.ParseString(prerequisite);
										int shopItemCountdownTimer = MonoBehaviourSingleton<ShopManager>.instance.GetShopItemCountdownTimer(timerName);
										if (shopItemCountdownTimer > 0)
										{
											int requiredValue = Alvedex.DictParserUtil.ParseInt(prerequisite);
											// The event time is the timer's start plus its
											// required value. For example 1000 + 86400 gives
											// 87400; with 30000 s left, the notification fires in
											// 30000 − 7200 = 22800 s.
											int eventTime = shopItemCountdownTimer + requiredValue;
											int timeRemaining = Alvedex.TimeHelper.GetTimeRemainingUntilEvent(eventTime);
											int leadTime = hour * 2;
											// Timers less than two hours out get no notification.
											if (timeRemaining > leadTime)
											{
												notifications.Add(new LocalNotificationModel
												{
													type = LocalNotificationType.Shop,
													fireDate = DateTime.Now.AddSeconds(timeRemaining - leadTime),
													message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(textKey, null)
												});
											}
										}
										break;
									}
								}
							}
						}
					}
				}
			}
			if (MonoBehaviourSingleton<AdManager>.instance.initialized)
			{
				// An active stackable bonus gets a notification at its expiry; otherwise, once the
				// basic FTUE is finished, reminders follow at one minute (if a video ad is
				// available) and at six hours.
				int bonusTimeRemaining = MonoBehaviourSingleton<AdManager>.instance.GetBonusTimeRemaining(AdType.Stackable);
				if (bonusTimeRemaining > 0)
				{
					notifications.Add(new LocalNotificationModel
					{
						type = LocalNotificationType.Ad,
						fireDate = DateTime.Now.AddSeconds(bonusTimeRemaining),
						message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("LocalNotification_Ad_BonusExpiration", null)
					});
				}
				else if (MonoBehaviourSingleton<FTUEManager>.instance.isBasicFTUEFinished)
				{
					if (MonoBehaviourSingleton<AdManager>.instance.IsVideoAdAvailable())
					{
						notifications.Add(new LocalNotificationModel
						{
							type = LocalNotificationType.Ad,
							fireDate = DateTime.Now.AddSeconds(minute),
							message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("LocalNotification_Ad_BonusNotActive", null)
						});
					}
					notifications.Add(new LocalNotificationModel
					{
						type = LocalNotificationType.Ad,
						fireDate = DateTime.Now.AddSeconds(hour * 6),
						message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("LocalNotification_Ad_BonusNotActive_6Hours", null)
					});
				}
			}
			// The two retention reminders, at two hours and at one day, are added on every run
			// that passes the purchase check.
			notifications.Add(new LocalNotificationModel
			{
				type = LocalNotificationType.Retention,
				fireDate = DateTime.Now.AddSeconds(hour * 2),
				message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("LocalNotification_Retention_2Hours", null)
			});
			notifications.Add(new LocalNotificationModel
			{
				type = LocalNotificationType.Retention,
				fireDate = DateTime.Now.AddSeconds(day),
				message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("LocalNotification_Retention_1Day", null)
			});
			MonoBehaviourSingleton<NotificationManager>.instance.ScheduleLocalNotifications(notifications, true);
		}
	}
}
