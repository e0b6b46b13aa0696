// Stand-in for UnityEngine.Input: keys and taps, fed by the console device (a key or tap is down for one frame, up on the next).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Down.Contains(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_Up.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_Down.Contains(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButton(int button)
		{
			return s_Down.Contains(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_Up.Contains(KeyCode.Mouse0 + button);
		}

		/// <summary>Presses the key during the next frame and releases it on the one after.</summary>
		internal static void Press(KeyCode key)
		{
			s_Queued.Add(key);
		}

		/// <summary>A tap at the given screen point: mouse button 0 pressed for the next frame.</summary>
		internal static void Tap(Vector3 position)
		{
			mousePosition = position;
			Press(KeyCode.Mouse0);
		}

		internal static void BeginFrame()
		{
			s_Up.Clear();
			s_Up.UnionWith(s_Down);
			s_Down.Clear();
			s_Down.UnionWith(s_Queued);
			s_Queued.Clear();
		}

		internal static void Reset()
		{
			s_Queued.Clear();
			s_Down.Clear();
			s_Up.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
