using System.Collections;
using UnityEngine;

/// <summary>
/// Base for one-shot tutorials. A subclass sets ftueName in Initialize, and finishing stores that
/// name as a user flag.
/// </summary>
public class BaseFTUE : MonoBehaviour
{
    public string ftueName { get; protected set; }
    public bool forceDefault { get; protected set; }
    public bool initialized { get; protected set; }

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

        MonoBehaviourSingleton<FTUEManager>.instance.FinishFTUE(this);
    }
}
