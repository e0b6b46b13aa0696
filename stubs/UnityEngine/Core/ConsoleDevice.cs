// Part of the stand-in engine (no Unity counterpart): the console device's commands, how a person plays the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	internal static class ConsoleDevice
	{
		private const string Commands = "show | click PATH | key NAME | wait SECONDS | pause | resume | quit";

		internal static void Execute(string line)
		{
			string trimmed = line.Trim();
			if (trimmed.Length == 0)
			{
				return;
			}
			int space = trimmed.IndexOf(' ');
			string command = (space < 0 ? trimmed : trimmed.Substring(0, space)).ToLowerInvariant();
			string argument = space < 0 ? "" : trimmed.Substring(space + 1).Trim();
			switch (command)
			{
				case "show":
					Show();
					break;
				case "click":
					Click(argument);
					break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(argument, true, out key) && Enum.IsDefined(typeof(KeyCode), key))
					{
						Input.Press(key);
					}
					else
					{
						Host.Print("no key named '" + argument + "'; keys: " + string.Join(" ", Enum.GetNames(typeof(KeyCode))));
					}
					break;
				case "wait":
					float seconds;
					if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					{
						Host.RunFor(seconds);
					}
					else
					{
						Host.Print("wait needs a number of seconds");
					}
					break;
				case "pause":
					Engine.Broadcast("OnApplicationPause", true);
					break;
				case "resume":
					Engine.Broadcast("OnApplicationPause", false);
					break;
				case "quit":
					Engine.Quit();
					break;
				default:
					Host.Print("unknown command '" + command + "'; commands: " + Commands);
					break;
			}
		}

		/// <summary>One line an active object with a Text (its path and text) or a Button (marked, with its state).</summary>
		private static void Show()
		{
			foreach (GameObject go in Engine.HierarchyOrder())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				Text text = go.GetComponent<Text>();
				Button button = go.GetComponent<Button>();
				if (text != null && !text.enabled)
				{
					text = null;
				}
				if (text == null && button == null)
				{
					continue;
				}
				string line = Engine.PathOf(go);
				if (button != null)
				{
					line += Clickable(button) ? " [button]" : " [button, not interactable]";
				}
				if (text != null)
				{
					line += " \"" + (text.text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
				}
				Host.Print(line);
			}
		}

		private static bool Clickable(Button button)
		{
			return button.interactable && button.enabled;
		}

		private static bool HasHandler(GameObject go)
		{
			foreach (Component c in go.m_Components)
			{
				if (c is Button || c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>A tap on the active object whose path ends with path; ambiguous or unknown paths print the candidates.</summary>
		private static void Click(string path)
		{
			// PATH#N taps the Nth (from 1) of several objects at PATH, in the order show prints them.
			int hash = path.LastIndexOf('#');
			int nth = 0;
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
			{
				path = path.Substring(0, hash);
			}
			string[] parts = path.Trim('/').Split('/');
			List<GameObject> matches = new List<GameObject>();
			List<GameObject> clickable = new List<GameObject>();
			foreach (GameObject go in Engine.HierarchyOrder())
			{
				if (go.activeInHierarchy && Engine.PathEndsWith(go, parts, path.StartsWith("/")))
				{
					matches.Add(go);
					if (HasHandler(go))
					{
						clickable.Add(go);
					}
				}
			}
			List<GameObject> choices = clickable.Count > 0 ? clickable : matches;
			GameObject target = nth > 0 ? (nth <= choices.Count ? choices[nth - 1] : null) : clickable.Count == 1 ? clickable[0] : clickable.Count == 0 && matches.Count == 1 ? matches[0] : null;
			if (target != null)
			{
				Tap(target);
				return;
			}
			if (matches.Count > 0)
			{
				Host.Print("'" + path + "' is ambiguous (PATH#N picks the Nth):");
				PrintPaths(choices);
				return;
			}
			List<GameObject> candidates = new List<GameObject>();
			string last = parts[parts.Length - 1];
			foreach (GameObject go in Engine.HierarchyOrder())
			{
				if (go.activeInHierarchy && HasHandler(go) && go.m_Name.IndexOf(last, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					candidates.Add(go);
				}
			}
			if (candidates.Count == 0)
			{
				foreach (GameObject go in Engine.HierarchyOrder())
				{
					if (go.activeInHierarchy && HasHandler(go))
					{
						candidates.Add(go);
					}
				}
			}
			Host.Print("no active object at '" + path + "'; objects to click:");
			PrintPaths(candidates);
		}

		private static void PrintPaths(List<GameObject> objects)
		{
			foreach (GameObject go in objects)
			{
				Host.Print("  " + Engine.PathOf(go));
			}
		}

		/// <summary>
		/// Pointer down, up, click and exit, each to the nearest object up from the target that
		/// handles it (as Unity's event system does); a Button there is clicked (its onClick run)
		/// only when it is interactable and enabled. The tap also moves Input.mousePosition to the
		/// object's point on the screen (through the main camera, when there is one).
		/// </summary>
		private static void Tap(GameObject target)
		{
			Camera camera = Camera.main;
			Input.Tap(camera != null ? camera.WorldToScreenPoint(target.m_Transform.position) : target.m_Transform.position);
			PointerEventData data = new PointerEventData(EventSystem.current);
			Deliver<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			Deliver<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			for (Transform t = target.m_Transform; t != null; t = t.m_Parent)
			{
				List<Component> handlers = Handlers<IPointerClickHandler>(t.m_GameObject);
				Button button = t.m_GameObject.GetComponent<Button>();
				if (handlers.Count == 0 && button == null)
				{
					continue;
				}
				foreach (Component c in handlers)
				{
					if (!(c is Button))
					{
						Run(() => ((IPointerClickHandler)c).OnPointerClick(data));
					}
				}
				if (button != null && Clickable(button) && button.gameObject.activeInHierarchy)
				{
					Run(() => button.onClick.Invoke());
				}
				break;
			}
			Deliver<IPointerExitHandler>(target, h => h.OnPointerExit(data));
		}

		private static void Deliver<T>(GameObject target, Action<T> send)
		{
			for (Transform t = target.m_Transform; t != null; t = t.m_Parent)
			{
				List<Component> handlers = Handlers<T>(t.m_GameObject);
				if (handlers.Count > 0)
				{
					foreach (Component c in handlers)
					{
						Run(() => send((T)(object)c));
					}
					return;
				}
			}
		}

		/// <summary>The components of go that take the event: not disabled, on an active object.</summary>
		private static List<Component> Handlers<T>(GameObject go)
		{
			List<Component> handlers = new List<Component>();
			if (go.m_Destroyed || !go.activeInHierarchy)
			{
				return handlers;
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is T && !(c is Behaviour && !((Behaviour)c).enabled))
				{
					handlers.Add(c);
				}
			}
			return handlers;
		}

		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
