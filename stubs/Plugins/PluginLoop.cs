// Stands in for the native and network side of the SDKs (the server's answers, the store and ad screens, the
// Kongregate panel): a hidden object that runs their answers on a later frame of the engine's player loop, and
// the helpers the stand-ins share (their files in the data folder, messages to named GameObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

internal class PluginLoop : MonoBehaviour
{
	private class Pending
	{
		public int frame;
		public float time;
		public Action action;
	}

	private static PluginLoop s_current;

	private readonly List<Pending> m_pending = new List<Pending>();

	private static PluginLoop Current
	{
		get
		{
			if (s_current == null)
			{
				GameObject go = new GameObject("~PluginLoop");
				DontDestroyOnLoad(go);
				s_current = go.AddComponent<PluginLoop>();
			}
			return s_current;
		}
	}

	// Runs the action on a later frame, once delay seconds of real time have passed.
	public static void Later(Action action, float delay = 0f)
	{
		Current.m_pending.Add(new Pending { frame = Time.frameCount, time = Time.realtimeSinceStartup + delay, action = action });
	}

	private void Update()
	{
		int frame = Time.frameCount;
		float now = Time.realtimeSinceStartup;
		List<Pending> due = m_pending.FindAll(p => p.frame < frame && p.time <= now);
		foreach (Pending pending in due)
		{
			m_pending.Remove(pending);
			pending.action();
		}
	}

	// Calls methodName(argument) on the components of the active GameObject named so, private methods too,
	// as Unity's native plugins do with UnitySendMessage.
	public static void SendMessageTo(string gameObjectName, string methodName, string argument)
	{
		GameObject target = string.IsNullOrEmpty(gameObjectName) ? null : GameObject.Find(gameObjectName);
		if (target == null)
		{
			Debug.LogWarning("SendMessage " + methodName + ": no GameObject named " + gameObjectName);
			return;
		}
		foreach (MonoBehaviour behaviour in target.GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (behaviour.gameObject != target)
			{
				continue;
			}
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
			if (method != null)
			{
				method.Invoke(behaviour, new object[] { argument });
			}
		}
	}

	public static string DataFile(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	public static T ReadJson<T>(string path) where T : new()
	{
		return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
	}

	public static void WriteJson(string path, object value)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		string temp = path + ".tmp";
		File.WriteAllText(temp, JsonConvert.SerializeObject(value, Formatting.Indented));
		File.Move(temp, path, true);
	}

	// Reads a data file that ships beside this assembly (title_data.json, catalogue.json).
	public static string ReadShipped(string fileName)
	{
		string folder = typeof(PluginLoop).Assembly.Location;
		folder = string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : Path.GetDirectoryName(folder);
		string path = Path.Combine(folder, fileName);
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}
}
