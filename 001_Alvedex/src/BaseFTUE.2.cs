using UnityEngine;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// Delegate method signature for the FTUE's completion event
/// </summary>
public delegate void BaseFTUECompleteDelegate();

public class BaseFTUE
{
	public event BaseFTUECompleteDelegate onComplete;

	protected string ftueName;
	protected bool forceDefault;
	protected bool initialized;
	protected bool completed;

	/// <summary>
	/// Stays false while another dialog that is not an FTUEDialog is open, even after OnFinished
	/// has set completed.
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
			return initialized && DialogManager.HasOpenDialogs() && !DialogManager.IsShowingDialog<FTUEDialog>();
		}
	}

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public virtual IEnumerator Initialize()
	{
		yield break;
	}

	/// <summary>
	/// Called when the dialog sequency is complete.
	/// </summary>
	protected virtual void OnFinished()
	{
		// notify FTUE that we're complete.
		if (onComplete != null)
			onComplete();

		// Set after onComplete runs, so a handler that reads isComplete still sees false during
		// the callback.
		completed = true;
		ftueName = "";
	}
}
