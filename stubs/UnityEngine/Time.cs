// Stand-in for UnityEngine.Time: frame times, read from the machine's clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>A frame's game time step is cut to this, as Unity's maximumDeltaTime does.</summary>
		private const float MaximumDeltaTime = 1f / 3f;

		private static Stopwatch s_Clock = Stopwatch.StartNew();
		private static double s_LastFrame;
		private static float s_TimeScale = 1f;

		/// <summary>Game (scaled) seconds at the start of this frame.</summary>
		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return (float)s_Clock.Elapsed.TotalSeconds; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = Math.Max(0f, value); }
		}

		internal static void BeginFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			float step = (float)(now - s_LastFrame);
			s_LastFrame = now;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = Math.Min(step, MaximumDeltaTime) * s_TimeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			s_Clock = Stopwatch.StartNew();
			s_LastFrame = 0;
			s_TimeScale = 1f;
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}
}
