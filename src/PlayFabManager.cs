/*
 * Wraps the PlayFab client calls for a Unity game: it loads retry settings and a title id, logs in
 * by custom id or Kongregate, links and unlinks accounts, reads title and user data, saves user
 * data, fetches server time through cloud script, writes player events and validates Google Play
 * purchases. Each long-running call is a coroutine that sets a pending flag, sends the request and
 * then polls every frame until an SDK callback fills a result property or stores an error. While
 * the error is retryable and attempts remain, it waits a configured delay and sends the request
 * again. Results and errors live in public properties rather than return values, so callers yield
 * on the coroutine and then read them. PreInitialize must run before Initialize, and most request
 * coroutines only log a warning until Initialize has run; Reset stops all coroutines and clears
 * login state, results and request bookkeeping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvedex;
using PlayFab;
using PlayFab.ClientModels;
using SimpleJSON;

public class PlayFabManager : MonoBehaviourSingleton<PlayFabManager>
{
    /// <summary>
    /// Records which identity the current session uses: None before any login and after Reset,
    /// CustomId or Kongregate from the login method that started, and Kongregate again after a
    /// successful link.
    /// </summary>
    public enum AuthContext
    {
        None,
        CustomId,
        Kongregate
    }

    /// <summary>
    /// Supplies maxAttempts, the retry wait periods and the retryable error codes; while it is
    /// null, every request gets exactly one attempt.
    /// </summary>
    public PlayFabConfig config { get; private set; }

    /// <summary>
    /// Holds the titleId and enableInEditor values that Initialize reads, so it must be set by
    /// PreInitialize first.
    /// </summary>
    public JSONNode environment { get; private set; }

    /// <summary>
    /// Set only by Initialize and cleared by Reset; every request coroutine except GetTitleData
    /// checks it before sending anything.
    /// </summary>
    public bool initialized { get; private set; }

    public string titleId { get; private set; }

    public bool enableInEditor { get; private set; }

    public AuthContext authContext { get; private set; }

    /// <summary>
    /// Stored at custom id login and cleared by a successful unlink; the unlink wait loop watches
    /// it for that change.
    /// </summary>
    public string customId { get; private set; }

    /// <summary>
    /// Null while a login is in flight; the login wait loops treat the first non-empty value as
    /// success.
    /// </summary>
    public string playFabId { get; private set; }

    public bool newlyCreated { get; private set; }

    /// <summary>
    /// Each request kind keeps the same trio: a pending flag that turns a second call into a wait,
    /// the attempt number of the running request, and the last error, which is null after a
    /// success.
    /// </summary>
    public bool isLoginRequestPending { get; private set; }

    public int loginAttempt { get; private set; }

    public PlayFabError loginError { get; private set; }

    public bool isLinkRequestPending { get; private set; }

    public int linkAttempt { get; private set; }

    public PlayFabError linkError { get; private set; }

    public bool isUnlinkRequestPending { get; private set; }

    public int unlinkAttempt { get; private set; }

    public PlayFabError unlinkError { get; private set; }

    public bool isGetTitleDataRequestPending { get; private set; }

    public int getTitleDataAttempt { get; private set; }

    public PlayFabError getTitleDataError { get; private set; }

    /// <summary>
    /// Filled either by the login payload or by GetTitleData, whichever answered last.
    /// </summary>
    public Dictionary<string, string> titleData { get; private set; }

    public bool isGetServerTimeRequestPending { get; private set; }

    public int getServerTimeAttempt { get; private set; }

    public PlayFabError getServerTimeError { get; private set; }

    /// <summary>
    /// Integer time taken from the getServerTime cloud script result; 0 means no value has been
    /// received.
    /// </summary>
    public int serverTime { get; private set; }

    public bool isGetUserDataRequestPending { get; private set; }

    public int getUserDataAttempt { get; private set; }

    public PlayFabError getUserDataError { get; private set; }

    public Dictionary<string, UserDataRecord> userData { get; private set; }

    public bool isUpdateUserDataRequestPending { get; private set; }

    public int updateUserDataAttempt { get; private set; }

    public PlayFabError updateUserDataError { get; private set; }

    /// <summary>
    /// Set from the login payload, GetUserData or UpdateUserData; UpdateUserData detects completion
    /// by seeing this value change.
    /// </summary>
    public uint dataVersion { get; private set; }

    /// <summary>
    /// Player events have no pending flag because nothing waits on them; the error keeps the latest
    /// failure and is cleared only by Reset.
    /// </summary>
    public int writePlayerEventAttempt { get; private set; }

    public PlayFabError writePlayerEventError { get; private set; }

    /// <summary>
    /// Reports each failure in two places: a console warning, and a LogManager report tagged with
    /// the API name, the attempt number, the numeric and named error code, the message and the HTTP
    /// details. The stack trace is the one at the moment the SDK callback runs.
    /// </summary>
    void LogError(PlayFabError error, string apiName, int attempt)
    {
        Debug.LogWarning("PlayFabError Code:" + (int)error.Error + " Name:" + error.Error + " Message:" + error.ErrorMessage + " HttpCode:" + error.HttpCode + " HttpStatus:" + error.HttpStatus + " Attempt:" + attempt);
        MonoBehaviourSingleton<LogManager>.instance.SendLog("PlayFabError", System.Environment.StackTrace, LogType.Error, new Dictionary<string, string>{
            {"API", apiName},
            {"Attempt", attempt.ToString()},
            {"ErrorCode", ((int)error.Error).ToString()},
            {"ErrorName", error.Error.ToString()},
            {"ErrorMessage", error.ErrorMessage},
            {"HttpCode", error.HttpCode.ToString()},
            {"HttpStatus", error.HttpStatus}
        });
    }

    /// <summary>
    /// Loads the retry settings and the environment block that Initialize indexes, so it has to
    /// complete before Initialize is started.
    /// </summary>
    public IEnumerator PreInitialize()
    {
        config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<PlayFabConfig>("config", "playfab", false);
        if(config == null)
        {
            StopAllCoroutines();
            yield return null;
        }

        environment = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("playfab");
        if(environment == null)
        {
            Debug.LogError("Failed to load playfab environment config.");
            StopAllCoroutines();
            yield return null;
        }

        SetDirty();
        yield return null;
    }

    public IEnumerator Initialize()
    {
        if(!initialized)
        {
            // SimpleJSON turns the node into a string implicitly. The title id is also written to
            // the global PlayFabSettings, so every later SDK call targets this title even when a
            // request leaves TitleId unset.
            titleId = environment["titleId"];
            PlayFabSettings.TitleId = titleId;
            enableInEditor = environment["enableInEditor"].AsBool;

            // Set only after the settings are applied; calling Initialize a second time only logs
            // a warning, so title id changes need Reset first.
            initialized = true;

            SetDirty();

            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    public void Reset()
    {
        // Stopping the coroutines can leave a request loop halted part way through, so every
        // pending flag is cleared by hand below. Otherwise each later call would wait forever on a
        // flag nobody clears. config, environment and titleId are kept, but Initialize must run
        // again before gated requests work.
        StopAllCoroutines();

        initialized = false;

        authContext = AuthContext.None;
        customId = null;
        playFabId = null;
        newlyCreated = false;

        isLoginRequestPending = false;
        loginAttempt = 0;
        loginError = null;

        isLinkRequestPending = false;
        linkAttempt = 0;
        linkError = null;

        isUnlinkRequestPending = false;
        unlinkAttempt = 0;
        unlinkError = null;

        isGetTitleDataRequestPending = false;
        getTitleDataAttempt = 0;
        getTitleDataError = null;
        titleData = null;

        isGetServerTimeRequestPending = false;
        getServerTimeAttempt = 0;
        getServerTimeError = null;
        serverTime = 0;

        isGetUserDataRequestPending = false;
        getUserDataAttempt = 0;
        getUserDataError = null;
        userData = null;

        isUpdateUserDataRequestPending = false;
        updateUserDataAttempt = 0;
        updateUserDataError = null;
        dataVersion = 0;

        writePlayerEventAttempt = 0;
        writePlayerEventError = null;

        SetDirty();
    }

    /// <summary>
    /// The retry loops continue only while attempt &lt; maxAttempts. With 3, attempts 1, 2 and 3
    /// run and the loop stops after the third, since 3 &lt; 3 is false; with no config the result
    /// is 0 and only one attempt is made.
    /// </summary>
    int GetMaxAttempts()
    {
        return config != null ? config.maxAttempts : 0;
    }

    /// <summary>
    /// The first retry is attempt 2 and maps to index 0, so entry k is the wait before attempt k+2.
    /// With three periods, attempt 2 uses index 0, attempt 4 uses index 2, and attempt 7 is clamped
    /// to index 2, so the last period repeats.
    /// </summary>
    float GetRetryAttemptWaitPeriod(int attempt)
    {
        float result = 0f;
        if(config != null && config.retryAttemptWaitPeriods != null)
        {
            var index = Mathf.Clamp(attempt - 2, 0, config.retryAttemptWaitPeriods.Count - 1);
            result = config.retryAttemptWaitPeriods[index];
        }
        return result;
    }

    /// <summary>
    /// Only error codes listed in the config are retried; without a config or a list, every failure
    /// ends the request at once.
    /// </summary>
    bool IsErrorRetryable(PlayFabError error)
    {
        bool result = false;
        if(config != null && config.retryableErrorCodes != null)
        {
            result = config.retryableErrorCodes.Contains(error.Error);
        }
        return result;
    }

    /// <summary>
    /// Returns false before Initialize, whatever the SDK itself reports.
    /// </summary>
    public bool IsClientLoggedIn()
    {
        bool result = false;
        if(initialized)
        {
            result = PlayFabClientAPI.IsClientLoggedIn();
        }
        return result;
    }

    /// <summary>
    /// Callers yield this coroutine and then read playFabId, newlyCreated and loginError.
    /// createAccount is passed through, so the server may create a player, which OnLoginResult
    /// reports through newlyCreated.
    /// </summary>
    public IEnumerator LoginWithCustomId(string customId, bool createAccount = true)
    {
        // Identifiers are logged to the console only outside the editor.
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("LoginWithCustomId " + customId);
        }

        if(initialized)
        {
            if(!isLoginRequestPending)
            {
                isLoginRequestPending = true;
                authContext = AuthContext.CustomId;
                this.customId = customId;
                // playFabId is cleared first because the wait below treats it as "no answer yet".
                playFabId = null;
                SetDirty();

                // The attempt counter restarts for each new login, and loginError is cleared
                // before each send so the wait below only reacts to this attempt's failure.
                loginAttempt = 0;
                do
                {
                    loginAttempt++;
                    loginError = null;
                    SetDirty();

                    if(loginAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(loginAttempt));
                    }

                    // Asking for title and user data in the combined info lets OnLoginResult fill
                    // titleData, userData and dataVersion, with no separate GetTitleData or
                    // GetUserData call.
                    PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest{
                        TitleId = titleId,
                        CustomId = customId,
                        CreateAccount = createAccount,
                        InfoRequestParameters = new GetPlayerCombinedInfoRequestParams{
                            GetTitleData = true,
                            GetUserData = true
                        }
                    }, OnLoginResult, OnLoginError);

                    // Completion is detected only by playFabId becoming non-empty or an error
                    // arriving.
                    while(string.IsNullOrEmpty(playFabId) && loginError == null)
                    {
                        yield return null;
                    }
                }
                while(loginError != null && (loginAttempt < GetMaxAttempts() && IsErrorRetryable(loginError)));

                // After the loop, loginError holds the final failure, or null on success; the
                // pending flag is lowered only after that is settled.
                isLoginRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Login request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isLoginRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Works like LoginWithCustomId but keeps no credentials; customId keeps whatever value it held
    /// before.
    /// </summary>
    public IEnumerator LoginWithKongregate(string kongregateId, string authTicket, bool createAccount = true)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("LoginWithKongregate " + kongregateId);
        }

        if(initialized)
        {
            if(!isLoginRequestPending)
            {
                isLoginRequestPending = true;
                authContext = AuthContext.Kongregate;
                playFabId = null;

                loginAttempt = 0;
                do
                {
                    loginAttempt++;
                    loginError = null;
                    SetDirty();

                    if(loginAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(loginAttempt));
                    }

                    PlayFabClientAPI.LoginWithKongregate(new LoginWithKongregateRequest{
                        TitleId = titleId,
                        KongregateId = kongregateId,
                        AuthTicket = authTicket,
                        CreateAccount = createAccount,
                        InfoRequestParameters = new GetPlayerCombinedInfoRequestParams{
                            GetTitleData = true,
                            GetUserData = true
                        }
                    }, OnLoginResult, OnLoginError);

                    while(string.IsNullOrEmpty(playFabId) && loginError == null)
                    {
                        yield return null;
                    }
                }
                while(loginError != null && (loginAttempt < GetMaxAttempts() && IsErrorRetryable(loginError)));

                isLoginRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Login request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isLoginRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Assigning playFabId is what ends the login wait loop; the same payload refreshes the cached
    /// title and user data and tags Crashlytics reports with the player id.
    /// </summary>
    void OnLoginResult(LoginResult result)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("LoggedIn " + result.PlayFabId);
        }

        playFabId = result.PlayFabId;
        newlyCreated = result.NewlyCreated;
        titleData = result.InfoResultPayload.TitleData;
        userData = result.InfoResultPayload.UserData;
        dataVersion = result.InfoResultPayload.UserDataVersion;

        Fabric.Crashlytics.Crashlytics.SetUserIdentifier(playFabId);
        Fabric.Crashlytics.Crashlytics.SetKeyValue("playFabId", playFabId);

        SetDirty();
    }

    /// <summary>
    /// Storing the error ends the wait loop for this attempt; the retry condition then decides
    /// whether another attempt follows.
    /// </summary>
    void OnLoginError(PlayFabError error)
    {
        LogError(error, "Login", loginAttempt);

        loginError = error;
        SetDirty();
    }

    /// <summary>
    /// Reports the outcome twice, through linkError and through the optional callbacks; the
    /// callbacks run once, after all retries are finished.
    /// </summary>
    public IEnumerator LinkKongregate(string kongregateId, string authTicket, UnityAction successCallback = null, UnityAction<PlayFabError> errorCallback = null)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("LinkKongregate " + kongregateId);
        }

        if(initialized)
        {
            if(!isLinkRequestPending)
            {
                isLinkRequestPending = true;

                linkAttempt = 0;
                do
                {
                    linkAttempt++;
                    linkError = null;
                    SetDirty();

                    if(linkAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(linkAttempt));
                    }

                    PlayFabClientAPI.LinkKongregate(new LinkKongregateAccountRequest{
                        KongregateId = kongregateId,
                        AuthTicket = authTicket
                    }, OnLinkKongregateResult, OnLinkError);

                    // The wait ends when OnLinkKongregateResult switches authContext to
                    // Kongregate, or when an error arrives.
                    while(authContext != AuthContext.Kongregate && linkError == null)
                    {
                        yield return null;
                    }
                }
                while(linkError != null && (linkAttempt < GetMaxAttempts() && IsErrorRetryable(linkError)));

                isLinkRequestPending = false;
                SetDirty();

                // linkError was cleared before the last attempt, so null here means the final
                // attempt succeeded.
                if(linkError == null)
                {
                    if(successCallback != null)
                    {
                        successCallback();
                    }
                }
                else
                {
                    if(errorCallback != null)
                    {
                        errorCallback(linkError);
                    }
                }
            }
            else
            {
                Debug.LogError("Link request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isLinkRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnLinkKongregateResult(LinkKongregateAccountResult result)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("Linked");
        }

        authContext = AuthContext.Kongregate;

        SetDirty();
    }

    void OnLinkError(PlayFabError error)
    {
        LogError(error, "Link", linkAttempt);

        linkError = error;
        SetDirty();
    }

    /// <summary>
    /// The request sends the customId argument, while the wait below watches the stored customId
    /// field, which only OnUnlinkCustomIdResult clears.
    /// </summary>
    public IEnumerator UnlinkCustomId(string customId = null)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("UnlinkCustomId " + customId);
        }

        if(initialized)
        {
            if(!isUnlinkRequestPending)
            {
                isUnlinkRequestPending = true;

                unlinkAttempt = 0;
                do
                {
                    unlinkAttempt++;
                    unlinkError = null;
                    SetDirty();

                    if(unlinkAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(unlinkAttempt));
                    }

                    PlayFabClientAPI.UnlinkCustomID(new UnlinkCustomIDRequest{
                        CustomId = customId
                    }, OnUnlinkCustomIdResult, OnUnlinkError);

                    while(!string.IsNullOrEmpty(this.customId) && unlinkError == null)
                    {
                        yield return null;
                    }
                }
                while(unlinkError != null && (unlinkAttempt < GetMaxAttempts() && IsErrorRetryable(unlinkError)));

                isUnlinkRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Unlink request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isUnlinkRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Clearing the stored id is the signal the unlink wait loop polls for.
    /// </summary>
    void OnUnlinkCustomIdResult(UnlinkCustomIDResult result)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("Unlinked");
        }

        customId = null;
        SetDirty();
    }

    void OnUnlinkError(PlayFabError error)
    {
        LogError(error, "Unlink", unlinkAttempt);

        unlinkError = error;
        SetDirty();
    }

    /// <summary>
    /// Runs whether or not Initialize has been called, unlike the other request coroutines.
    /// </summary>
    public IEnumerator GetTitleData()
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("GetTitleData");
        }

        if(!isGetTitleDataRequestPending)
        {
            isGetTitleDataRequestPending = true;
            // titleData is cleared first because the wait below treats null as "no answer yet".
            titleData = null;

            getTitleDataAttempt = 0;
            do
            {
                getTitleDataAttempt++;
                getTitleDataError = null;
                SetDirty();

                if(getTitleDataAttempt > 1)
                {
                    yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getTitleDataAttempt));
                }

                PlayFabClientAPI.GetTitleData(new GetTitleDataRequest{}, OnGetTitleDataResult, OnGetTitleDataError);

                // titleData was set to null before the loop, so a non-null value can only come
                // from this request's callback.
                while(titleData == null && getTitleDataError == null)
                {
                    yield return null;
                }
            }
            while(getTitleDataError != null && (getTitleDataAttempt < GetMaxAttempts() && IsErrorRetryable(getTitleDataError)));

            isGetTitleDataRequestPending = false;
            SetDirty();
        }
        else
        {
            Debug.LogError("Get cloud script url request is already pending.");
            // The caller waits for the pending request and reads its result.
            while(isGetTitleDataRequestPending)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Replaces the whole dictionary, including anything the login payload put there.
    /// </summary>
    void OnGetTitleDataResult(GetTitleDataResult result)
    {
        titleData = result.Data;
        SetDirty();
    }

    void OnGetTitleDataError(PlayFabError error)
    {
        LogError(error, "GetTitleData", getTitleDataAttempt);

        getTitleDataError = error;
        SetDirty();
    }

    /// <summary>
    /// Sends a single request with no pending flag, retry or wait; the outcome reaches only the
    /// callbacks, and any error is logged as attempt 1.
    /// </summary>
    public void ExecuteCloudScript(string functionName, Dictionary<string, object> parameters, UnityAction<IDictionary<string, object>> successCallback = null, UnityAction<PlayFabError> errorCallback = null)
    {
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest{
            FunctionName = functionName,
            FunctionParameter = parameters
        }, result => OnExecuteCloudScriptResult(result, successCallback), error => OnExecuteCloudScriptError(error, errorCallback));
    }

    void OnExecuteCloudScriptResult(ExecuteCloudScriptResult result, UnityAction<IDictionary<string, object>> successCallback)
    {
        // The cast expects the function to return an object; a null FunctionResult is passed on to
        // the callback as null.
        var functionResult = (IDictionary<string, object>)result.FunctionResult;
        if(successCallback != null)
        {
            successCallback(functionResult);
        }
    }

    void OnExecuteCloudScriptError(PlayFabError error, UnityAction<PlayFabError> errorCallback)
    {
        LogError(error, "ExecuteCloudScript", 1);

        if(errorCallback != null)
        {
            errorCallback(error);
        }
    }

    /// <summary>
    /// Callers yield this coroutine and then read serverTime and getServerTimeError.
    /// </summary>
    public IEnumerator GetServerTime()
    {
        if(initialized)
        {
            if(!isGetServerTimeRequestPending)
            {
                isGetServerTimeRequestPending = true;
                // serverTime is zeroed first, so a request that brings no time leaves 0.
                serverTime = 0;
                SetDirty();

                getServerTimeAttempt = 0;
                do
                {
                    getServerTimeAttempt++;
                    getServerTimeError = null;
                    SetDirty();

                    if(getServerTimeAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getServerTimeAttempt));
                    }

                    // The flag is local to each attempt and captured by the success lambda, so
                    // each retry waits for its own answer and not a stale one.
                    bool answered = false;
                    ExecuteCloudScript("getServerTime", null, result => { answered = true; OnGetServerTimeResult(result); }, OnGetServerTimeError);

                    // An answer without a non-zero serverTime also ends the wait, with no error;
                    // serverTime then stays 0.
                    while(!answered && getServerTimeError == null)
                    {
                        yield return null;
                    }
                }
                while(getServerTimeError != null && (getServerTimeAttempt < GetMaxAttempts() && IsErrorRetryable(getServerTimeError)));

                isGetServerTimeRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Get server time request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isGetServerTimeRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Convert.ToInt32 accepts whatever boxed number the SDK produced: a double such as 12.5 rounds
    /// to the nearest even whole number, 12, and a value outside int range throws
    /// OverflowException. A missing key leaves serverTime at 0.
    /// </summary>
    void OnGetServerTimeResult(IDictionary<string, object> result)
    {
        if(result != null)
        {
            object value = null;
            if(result.TryGetValue("serverTime", out value))
            {
                serverTime = System.Convert.ToInt32(value);
            }
        }

        SetDirty();
    }

    void OnGetServerTimeError(PlayFabError error)
    {
        LogError(error, "GetServerTime", getServerTimeAttempt);

        getServerTimeError = error;
        SetDirty();
    }

    /// <summary>
    /// Callers yield this coroutine and then read userData, dataVersion and getUserDataError.
    /// </summary>
    public IEnumerator GetUserData()
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("GetUserData");
        }

        if(initialized)
        {
            if(!isGetUserDataRequestPending)
            {
                isGetUserDataRequestPending = true;
                // userData is cleared first because the wait below treats null as "no answer yet".
                userData = null;

                getUserDataAttempt = 0;
                do
                {
                    getUserDataAttempt++;
                    getUserDataError = null;
                    SetDirty();

                    if(getUserDataAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getUserDataAttempt));
                    }

                    PlayFabClientAPI.GetUserData(new GetUserDataRequest{}, OnGetUserDataResult, OnGetUserDataError);

                    // userData was cleared before the loop, so the wait ends only when this
                    // request's callback sets the dictionary or an error arrives.
                    while(userData == null && getUserDataError == null)
                    {
                        yield return null;
                    }
                }
                while(getUserDataError != null && (getUserDataAttempt < GetMaxAttempts() && IsErrorRetryable(getUserDataError)));

                isGetUserDataRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Get user data request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isGetUserDataRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Keeps the server's data version so that a later UpdateUserData can detect its own completion
    /// by a change in this value.
    /// </summary>
    void OnGetUserDataResult(GetUserDataResult result)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("Loaded from cloud. " + result.DataVersion);
        }

        userData = result.Data;
        dataVersion = result.DataVersion;
        SetDirty();
    }

    void OnGetUserDataError(PlayFabError error)
    {
        LogError(error, "GetUserData", getUserDataAttempt);

        getUserDataError = error;
        SetDirty();
    }

    /// <summary>
    /// Sends a single request with no retry and no pending flag; if the manager is not initialized,
    /// the body is still built but nothing is sent and no warning is logged.
    /// </summary>
    public void WritePlayerEvent(
        string eventName,
        Dictionary<string, object> body = null,
        System.DateTime timestamp = new System.DateTime())
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("WritePlayerEvent");
        }

        // A caller's dictionary is changed in place: the keys below are added to it, and any
        // caller values under the same names are overwritten.
        if(body == null)
        {
            body = new Dictionary<string, object>();
        }
        body["Platform"] = SystemInfoHelper.platform.ToString();
        body["Version"] = SystemInfoHelper.bundleVersion;
        body["DeviceModel"] = SystemInfo.deviceModel;
        body["Platform"] = SystemInfoHelper.platform.ToString();
        body["SessionId"] = SessionManager.instance.sessionId;

        if(initialized)
        {
            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest{
                EventName = eventName,
                // A default timestamp is left unset, so the server stamps the event.
                Timestamp = timestamp == new System.DateTime() ? null : timestamp,
                Body = body
            }, OnWritePlayerEventResult, OnWritePlayerEventError);
        }
    }

    /// <summary>
    /// A success changes no stored state; writePlayerEventError keeps any earlier failure.
    /// </summary>
    void OnWritePlayerEventResult(WriteEventResponse result)
    {
        SetDirty();
    }

    void OnWritePlayerEventError(PlayFabError error)
    {
        LogError(error, "WritePlayerEvent", 1);

        writePlayerEventError = error;
        SetDirty();
    }

    /// <summary>
    /// Callers yield this coroutine and then read dataVersion and updateUserDataError; a success
    /// needs the server to return a data version different from the one held before the call.
    /// </summary>
    public IEnumerator UpdateUserData(Dictionary<string, string> data)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("UpdateUserData");
        }

        if(initialized)
        {
            if(!isUpdateUserDataRequestPending)
            {
                isUpdateUserDataRequestPending = true;

                // Snapshot taken once, before any attempt. With a held version of 7, the wait
                // below ends when OnUpdateUserDataResult stores 8, or when an error arrives.
                uint currentDataVersion = dataVersion;

                updateUserDataAttempt = 0;
                do
                {
                    updateUserDataAttempt++;
                    updateUserDataError = null;
                    SetDirty();

                    if(updateUserDataAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(updateUserDataAttempt));
                    }

                    PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest{
                        Data = data
                    }, OnUpdateUserDataResult, OnUpdateUserDataError);

                    while(dataVersion == currentDataVersion && updateUserDataError == null)
                    {
                        yield return null;
                    }
                }
                while(updateUserDataError != null && (updateUserDataAttempt < GetMaxAttempts() && IsErrorRetryable(updateUserDataError)));

                isUpdateUserDataRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Update user data request is already pending.");
                // The caller waits for the pending request and reads its result.
                while(isUpdateUserDataRequestPending)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnUpdateUserDataResult(UpdateUserDataResult result)
    {
        if(!PlatformUtil.isEditor)
        {
            Debug.Log("Saved to cloud. " + result.DataVersion);
        }

        // Changing dataVersion away from the snapshot is what releases the UpdateUserData wait
        // loop.
        dataVersion = result.DataVersion;
        SetDirty();
    }

    void OnUpdateUserDataError(PlayFabError error)
    {
        LogError(error, "UpdateUserData", updateUserDataAttempt);

        updateUserDataError = error;
        SetDirty();
    }

    /// <summary>
    /// Single request with no retry or pending flag; the callbacks only report success or failure.
    /// </summary>
    public void ValidateGooglePlayPurchase(Dictionary<string, object> parameters, UnityAction successCallback, UnityAction errorCallback)
    {
        // The dictionary must hold the keys "rm", "pd" and "vc", which feed PurchasePrice,
        // ReceiptJson and Signature. A missing key throws KeyNotFoundException before anything is
        // sent. "rm" goes through Convert.ToInt32 and then an unchecked cast to uint, so it must
        // be a whole number from zero up to int's maximum.
        PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest{
            CurrencyCode = "RM",
            PurchasePrice = (uint)System.Convert.ToInt32(parameters["rm"]),
            ReceiptJson = parameters["pd"].ToString(),
            Signature = parameters["vc"].ToString()
        }, (ValidateGooglePlayPurchaseResult result) => {
            if(successCallback != null)
            {
                successCallback();
            }
        }, (PlayFabError error) => {
            // The error callback receives no error details; they appear only in the log written
            // here.
            LogError(error, "ValidateGooglePlayPurchase", 1);
            if(errorCallback != null)
            {
                errorCallback();
            }
        });
    }
}
