using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Alvedex;

/// <summary>
/// Error reporting: keeps a trail of the latest breadcrumbs and writes each report, with that
/// trail, to the log file in the data folder.
/// </summary>
public class LogManager : MonoBehaviourSingleton<LogManager>
{
	private const int MAX_BREADCRUMBS = 50;
	private const string LOG_FILE_NAME = "log.txt";

	private Queue<string> m_breadcrumbs = new Queue<string>();
	private Dictionary<string, string> m_context = new Dictionary<string, string>();

	private void Awake()
	{
		// The web page reaches this object by name through SendMessage('LogManager', ...), and
		// GameManager.HardRestart spares it, so it must also outlive the scene reload.
		gameObject.name = GetType().Name;
		GameObject.DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Records the build in every later report. The breadcrumb trail is kept, so it runs on across
	/// a hard restart.
	/// </summary>
	public void Initialize()
	{
		m_context["platform"] = Application.platform.ToString();
		m_context["bundleVersion"] = SystemInfoHelper.bundleVersion;
	}

	/// <summary>
	/// Only the latest MAX_BREADCRUMBS are kept.
	/// </summary>
	public void AddBreadcrumb(string breadcrumb)
	{
		if (m_breadcrumbs.Count >= MAX_BREADCRUMBS)
		{
			m_breadcrumbs.Dequeue();
		}
		m_breadcrumbs.Enqueue(DateTime.UtcNow.ToString("HH:mm:ss") + " " + breadcrumb);
	}

	/// <summary>
	/// Appends a report to the log file: the message, the context, the caller's data, the
	/// breadcrumbs and the stack trace. A failed write is only logged as a warning.
	/// </summary>
	public void SendLog(string condition, string stackTrace, LogType type, Dictionary<string, string> data)
	{
		StringBuilder report = new StringBuilder();
		report.AppendLine(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + " " + type + ": " + condition);
		AppendPairs(report, m_context);
		AppendPairs(report, data);
		report.AppendLine("breadcrumbs:");
		foreach (string breadcrumb in m_breadcrumbs)
		{
			report.AppendLine("  " + breadcrumb);
		}
		report.AppendLine("stack trace:");
		report.AppendLine(stackTrace);

		try
		{
			File.AppendAllText(Path.Combine(Application.persistentDataPath, LOG_FILE_NAME), report.ToString());
		}
		catch (Exception e)
		{
			Debug.LogWarning("Unable to write the log: " + e.Message);
		}
	}

	/// <summary>
	/// Soft restart: later reports name the game mode the game restarts in.
	/// </summary>
	public IEnumerator Reset()
	{
		RecordGameMode();
		yield break;
	}

	/// <summary>
	/// Mode switch: later reports name the new game mode.
	/// </summary>
	public IEnumerator SwitchMode()
	{
		RecordGameMode();
		yield break;
	}

	/// <summary>
	/// Sent by the web page after boot; later reports name the browser.
	/// </summary>
	public void SetBrowserAgent(string userAgent)
	{
		m_context["browserAgent"] = userAgent;
	}

	private void RecordGameMode()
	{
		m_context["gameMode"] = MonoBehaviourSingleton<GameManager>.instance.gameMode.ToString();
	}

	private void AppendPairs(StringBuilder report, Dictionary<string, string> pairs)
	{
		if (pairs != null)
		{
			foreach (KeyValuePair<string, string> pair in pairs)
			{
				report.AppendLine("  " + pair.Key + ": " + pair.Value);
			}
		}
	}
}
