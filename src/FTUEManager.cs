/*
 * Keeps the list of first-time tutorials currently running and decides whether each may start.
 * Each tutorial is a BaseFTUE component added to the manager's own GameObject and tracked in
 * activeFTUEs until FinishFTUE or the skip-all setter destroys it. Whether a tutorial is finished
 * is read from a user flag named after it, optionally overridden by the global skip-all flag. Each
 * trigger refuses to start a tutorial that is finished or already active by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FTUEManager : MonoBehaviourSingleton<FTUEManager>
{
    public bool initialized { get; private set; }

    public List<BaseFTUE> activeFTUEs { get; private set; }

    public FTUEManager()
    {
        activeFTUEs = new List<BaseFTUE>();
    }

	/// <summary>
	/// Nothing is loaded here; it only marks the manager ready.
	/// </summary>
	public IEnumerator Initialize()
    {
        initialized = true;

        yield return null;
    }

    public bool IsAnyFTUEActive()
    {
        return activeFTUEs.Count > 0;
    }

    /// <summary>
    /// Matches on the component's ftueName, so the strings used by the is...Active properties must
    /// equal the names the tutorial components report, or a trigger could start a second copy.
    /// </summary>
    public bool IsFTUEActive(string ftueName)
    {
        bool ftueActive = false;

        foreach (BaseFTUE ftue in activeFTUEs)
        {
            if (ftue.ftueName == ftueName)
            {
                ftueActive = true;
                break;
            }
        }

        return ftueActive;
    }

    /// <summary>
    /// With considerSkipAllFlag true, the skip-all flag marks the tutorial finished regardless of
    /// its own flag; forceDefault is passed on to UserManager.GetFlag together with the flag name.
    /// </summary>
    public bool IsFTUEFinished(string ftueName, bool forceDefault, bool considerSkipAllFlag)
    {
        if (considerSkipAllFlag)
        {
            return skipAllFTUEs || UserManager.instance.GetFlag(ftueName, forceDefault);
        }
        else
        {
            return UserManager.instance.GetFlag(ftueName, forceDefault);
        }
    }

    /// <summary>
    /// A tutorial not in the list is ignored, so a second call for the same one has no effect;
    /// destroying the component ends it.
    /// </summary>
    public void FinishFTUE(BaseFTUE ftueToFinish)
    {
        if (activeFTUEs.Contains(ftueToFinish))
        {
            activeFTUEs.Remove(ftueToFinish);
            Destroy(ftueToFinish);
        }
    }

    // skip all FTUEs
    public bool skipAllFTUEs
    {
        get
        {
            return UserManager.instance.GetFlag("ftue_skip_all", true);
        }
        // Turning skip-all on destroys every active tutorial and empties the list; turning it off
        // only stores the flag and starts nothing.
        set
        {
            if (value)
            {
                foreach (BaseFTUE ftue in activeFTUEs)
                {
                    Destroy(ftue);
                }
                activeFTUEs.Clear();
            }

            UserManager.instance.SetFlag("ftue_skip_all", value, true);
        }
    }

    // basic FTUE
    public bool isBasicFTUEActive
    {
        get { return IsFTUEActive("ftue_basic"); }
    }
    public bool isBasicFTUEFinished
    {
        get { return IsFTUEFinished("ftue_basic", forceDefault: true, considerSkipAllFlag: true); }
    }
    /// <summary>
    /// Runs only in the default game mode; the new component is added to the singleton's GameObject
    /// and tracked until finished.
    /// </summary>
    public void TryTriggerBasicFTUE()
    {
        if (GameManager.instance.gameMode == GameMode.Default && !isBasicFTUEFinished && !isBasicFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<BasicFTUE>();
            activeFTUEs.Add(ftue);
        }
    }

    // upgrades FTUE
    public bool isUpgradesFTUEActive
    {
        get { return IsFTUEActive("ftue_upgrades"); }
    }
    public bool isUpgradesFTUEFinished
    {
        get { return IsFTUEFinished("ftue_upgrades", forceDefault: true, considerSkipAllFlag: true); }
    }
    public void TryTriggerUpgradesFTUE()
    {
        if (GameManager.instance.gameMode == GameMode.Default && !isUpgradesFTUEFinished && !isUpgradesFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<UpgradesFTUE>();
            activeFTUEs.Add(ftue);
        }
    }

    // elections FTUE
    public bool isElectionsFTUEActive
    {
        get { return IsFTUEActive("ftue_elections"); }
    }
    public bool isElectionsFTUEFinished
    {
        get { return IsFTUEFinished("ftue_elections", forceDefault: true, considerSkipAllFlag: true); }
    }
    public void TryTriggerElectionsFTUE()
    {
        if (GameManager.instance.gameMode == GameMode.Default && !isElectionsFTUEFinished && !isElectionsFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<ElectionsFTUE>();
            activeFTUEs.Add(ftue);
        }
    }

    // retirement FTUE
    public bool isRetirementFTUEActive
    {
        get { return IsFTUEActive("ftue_retirement"); }
    }
    public bool isRetirementFTUEFinished
    {
        get { return IsFTUEFinished("ftue_retirement", forceDefault: true, considerSkipAllFlag: true); }
    }
    public void TryTriggerRetirementFTUE()
    {
        if (GameManager.instance.gameMode == GameMode.Default && !isRetirementFTUEFinished && !isRetirementFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<RetirementFTUE>();
            activeFTUEs.Add(ftue);
        }
    }

    // endorsements FTUE
    public bool isEndorsementsFTUEActive
    {
        get { return IsFTUEActive("ftue_endorsements"); }
    }
    public bool isEndorsementsFTUEFinished
    {
        get { return IsFTUEFinished("ftue_endorsements", forceDefault: true, considerSkipAllFlag: true); }
    }
    public void TryTriggerEndorsementsFTUE()
    {
        if (GameManager.instance.gameMode == GameMode.Default && !isEndorsementsFTUEFinished && !isEndorsementsFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<EndorsementsFTUE>();
            activeFTUEs.Add(ftue);
        }
    }

    // kongregate FTUE
    public bool isKongregateFTUEActive
    {
        get { return IsFTUEActive("ftue_kongregate"); }
    }
    public bool isKongregateFTUEFinished
    {
        get { return IsFTUEFinished("ftue_kongregate", forceDefault: true, considerSkipAllFlag: true); }
    }
    /// <summary>
    /// Unlike the triggers above, this one does not check the game mode and reports whether it
    /// started the tutorial.
    /// </summary>
    public bool TryTriggerKongregateFTUE()
    {
        bool started = false;
        if (!isKongregateFTUEFinished && !isKongregateFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<KongregateFTUE>();
            activeFTUEs.Add(ftue);
            started = true;
        }

        return started;
    }

    // president FTUE
    public bool isPresidentFTUEActive
    {
        get { return IsFTUEActive("ftue_president"); }
    }
    public bool isPresidentFTUEFinished
    {
        // Skip-all is ignored here, so this tutorial can still start after the player skipped the
        // others.
        get { return IsFTUEFinished("ftue_president", forceDefault: true, considerSkipAllFlag: false); }
    }
    public bool TryTriggerPresidentFTUE()
    {
        bool started = false;
        if (GameManager.instance.gameMode == GameMode.Default && !isPresidentFTUEFinished && !isPresidentFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<PresidentFTUE>();
            activeFTUEs.Add(ftue);
            started = true;
        }

        return started;
    }

    // user_event_intro FTUE
    public bool isUserEventIntroFTUEActive
    {
        get { return IsFTUEActive("ftue_user_event_intro"); }
    }
    public bool isUserEventIntroFTUEFinished
    {
        // Uses forceDefault false and ignores skip-all, unlike the tutorials above.
        get { return IsFTUEFinished("ftue_user_event_intro", forceDefault: false, considerSkipAllFlag: false); }
    }
    /// <summary>
    /// Starts regardless of game mode or skip-all; returns true only when a new component was
    /// added.
    /// </summary>
    public bool TryTriggerUserEventIntroFTUE()
    {
        bool started = false;
        if (!isUserEventIntroFTUEFinished && !isUserEventIntroFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<UserEventIntroFTUE>();
            activeFTUEs.Add(ftue);
            started = true;
        }

        return started;
    }

    // user_event_complete FTUE
    public bool isUserEventCompleteFTUEActive
    {
        get { return IsFTUEActive("ftue_user_event_complete"); }
    }
    public bool isUserEventCompleteFTUEFinished
    {
        get { return IsFTUEFinished("ftue_user_event_complete", forceDefault: false, considerSkipAllFlag: false); }
    }
    /// <summary>
    /// Same rules as the intro trigger, with completion tracked under its own flag.
    /// </summary>
    public bool TryTriggerUserEventCompleteFTUE()
    {
        bool started = false;
        if (!isUserEventCompleteFTUEFinished && !isUserEventCompleteFTUEActive)
        {
            BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<UserEventCompleteFTUE>();
            activeFTUEs.Add(ftue);
            started = true;
        }

        return started;
    }
}
