// Unity engine stand-in: simulated time and the frame loop that the player and the tests drive.
// One frame is 1/60 s of unscaled time; nothing sleeps. A frame runs, in Unity's order: fixed step,
// Start of new scripts, Update, Invoke calls, resumed coroutines, LateUpdate, end of frame, and
// then the deferred Destroy calls and a scene change asked for with Application.LoadLevel.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_TimeScale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }

		public static float realtimeSinceStartup {
			get { return unscaledTime; }
		}

		public static float timeScale {
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}
	}

	public static class EngineLoop
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>Runs one frame.</summary>
		public static void Step() {
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.unscaledTime += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;

			Scheduler.RunFixed();
			World.RunStarts();
			World.RunUpdates();
			Invoker.Run();
			Scheduler.RunNextFrame();
			Scheduler.RunTimed();
			World.RunLateUpdates();
			World.ProcessDestroyQueue();
			Scheduler.RunEndOfFrame();
			World.ProcessDestroyQueue();
			Application.LoadPendingLevel();
		}

		/// <summary>Runs frames for that many seconds of unscaled time.</summary>
		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < frames; i++) Step();
		}

		/// <summary>Runs frames until the condition holds or maxSeconds of unscaled time have passed.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds) {
			float end = Time.unscaledTime + maxSeconds;
			while (!condition()) {
				if (Time.unscaledTime >= end) return false;
				Step();
			}
			return true;
		}

		/// <summary>Destroys every object, drops every pending call and starts time again.</summary>
		public static void Reset() {
			World.Reset();
			Scheduler.Reset();
			Invoker.Reset();
			Application.Reset();
			Time.frameCount = 0;
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
		}
	}
}
