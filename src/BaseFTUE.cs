using System.Collections;
using UnityEngine;

/// <summary>
/// Delegate method signature for the FTUE's completion event
/// </summary>
public delegate void BaseFTUECompleteDelegate();

/// <summary>
/// Base for one-shot tutorials. A subclass sets ftueName in Initialize, and finishing stores that
/// name as a user flag.
/// </summary>
public class BaseFTUE : MonoBehaviour
{
    public event BaseFTUECompleteDelegate onComplete;

    public string ftueName { get; protected set; }
    public bool forceDefault { get; protected set; }
    public bool initialized { get; protected set; }
    protected bool completed;

    /// <summary>
    /// Stays false while another dialog that is not an AnnouncementDialog is open, even after
    /// OnFinished has set completed.
    /// </summary>
    public bool isComplete { get { return completed && !blocking; } }
    public bool isDefault { get { return forceDefault; } }
    public int priority { get; set; }

    protected bool blocking
    {
        get
        {
            // Before Initialize has run this is never true, so an uninitialized FTUE is never
            // reported as blocked.
            return initialized && DialogManager.HasOpenDialogs() && !DialogManager.IsShowingDialog<AnnouncementDialog>();
        }
    }

    public BaseFTUE()
    {
    }

    private void Start()
    {
        // Start runs Initialize as a coroutine, so an override may wait for the UI across frames.
        StartCoroutine(Initialize());
    }

    public virtual IEnumerator Initialize()
    {
        yield return null;
    }

    // subclass should call this method when this FTUE is finished
    protected virtual void OnFinished()
    {
        // The flag is set before FinishFTUE, so the tutorial is already recorded as done when the
        // manager handles it.
        MonoBehaviourSingleton<UserManager>.instance.SetFlag(this.ftueName, true, forceDefault);

        // notify FTUE that we're complete.
        if (onComplete != null)
            onComplete();

        // Set after onComplete runs, so a handler that reads isComplete still sees false during
        // the callback.
        completed = true;

        MonoBehaviourSingleton<FTUEManager>.instance.FinishFTUE(this);
    }
}
