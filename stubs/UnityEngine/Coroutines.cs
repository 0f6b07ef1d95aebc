// Unity engine stand-in: coroutines and the yield instructions the game uses, and Invoke by name.
// A coroutine runs at once to its first yield; `yield return null` resumes next frame,
// WaitForSeconds after that much scaled game time, WaitForEndOfFrame at the end of this frame,
// WaitForFixedUpdate at the next fixed step (none while timeScale is 0), and a yielded Coroutine or
// IEnumerator when it has finished. Coroutines stop when their behaviour is destroyed or its object
// deactivated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) {
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>Returned by Resources.UnloadUnusedAssets; it is already done.</summary>
	public class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Host;
		internal readonly IEnumerator m_Routine;
		internal bool m_Done;
		internal bool m_Stopped;
		internal List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour host, IEnumerator routine) {
			m_Host = host;
			m_Routine = routine;
		}
	}

	internal static class Scheduler
	{
		static List<Coroutine> s_NextFrame = new List<Coroutine>();
		static List<Coroutine> s_EndOfFrame = new List<Coroutine>();
		static List<Coroutine> s_Fixed = new List<Coroutine>();
		static readonly List<KeyValuePair<Coroutine, float>> s_Timed = new List<KeyValuePair<Coroutine, float>>();

		/// <summary>Runs the coroutine until it yields something that makes it wait, or ends.</summary>
		internal static void Step(Coroutine co) {
			while (!co.m_Stopped) {
				bool more;
				try {
					more = co.m_Routine.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Stop(co);
					return;
				}
				if (!more) {
					Finish(co);
					return;
				}
				object current = co.m_Routine.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null) current = co.m_Host.StartCoroutine(nested);
				Coroutine child = current as Coroutine;
				if (child != null) {
					if (child.m_Done) continue;
					child.m_Waiters.Add(co);
					return;
				}
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null) s_Timed.Add(new KeyValuePair<Coroutine, float>(co, Time.time + seconds.m_Seconds));
				else if (current is WaitForEndOfFrame) s_EndOfFrame.Add(co);
				else if (current is WaitForFixedUpdate) s_Fixed.Add(co);
				else s_NextFrame.Add(co);
				return;
			}
		}

		static void Finish(Coroutine co) {
			co.m_Done = true;
			co.m_Host.m_Coroutines.Remove(co);
			List<Coroutine> waiters = co.m_Waiters;
			co.m_Waiters = new List<Coroutine>();
			foreach (Coroutine w in waiters)
				if (!w.m_Stopped) Step(w);
		}

		internal static void Stop(Coroutine co) {
			co.m_Stopped = true;
			co.m_Host.m_Coroutines.Remove(co);
		}

		internal static void StopAll(MonoBehaviour host) {
			foreach (Coroutine co in host.m_Coroutines.ToArray()) co.m_Stopped = true;
			host.m_Coroutines.Clear();
		}

		internal static void RunNextFrame() {
			Resume(ref s_NextFrame);
		}

		internal static void RunTimed() {
			if (s_Timed.Count == 0) return;
			float now = Time.time;
			List<KeyValuePair<Coroutine, float>> due = s_Timed.FindAll(e => e.Value <= now || e.Key.m_Stopped);
			s_Timed.RemoveAll(e => e.Value <= now || e.Key.m_Stopped);
			foreach (KeyValuePair<Coroutine, float> e in due)
				if (!e.Key.m_Stopped) Step(e.Key);
		}

		internal static void RunEndOfFrame() {
			Resume(ref s_EndOfFrame);
		}

		internal static void RunFixed() {
			if (Time.timeScale > 0f) Resume(ref s_Fixed);
		}

		// Resumes the coroutines waiting in the list; those that wait again go into a new list.
		static void Resume(ref List<Coroutine> waiting) {
			List<Coroutine> list = waiting;
			waiting = new List<Coroutine>();
			foreach (Coroutine co in list)
				if (!co.m_Stopped) Step(co);
		}

		internal static void Reset() {
			s_NextFrame.Clear();
			s_EndOfFrame.Clear();
			s_Fixed.Clear();
			s_Timed.Clear();
		}
	}

	internal static class Invoker
	{
		sealed class Call
		{
			internal MonoBehaviour target;
			internal string method;
			internal float at;
			internal float repeat;
		}

		static readonly List<Call> s_Calls = new List<Call>();

		internal static void Add(MonoBehaviour target, string method, float delay, float repeat) {
			s_Calls.Add(new Call { target = target, method = method, at = Time.time + delay, repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour target, string method) {
			s_Calls.RemoveAll(c => ReferenceEquals(c.target, target) && (method == null || c.method == method));
		}

		/// <summary>Calls every due method; a repeating call is due again after its rate.</summary>
		internal static void Run() {
			s_Calls.RemoveAll(c => c.target.m_Destroyed);
			float now = Time.time;
			foreach (Call c in s_Calls.ToArray()) {
				if (c.at > now || c.target.m_Destroyed || !s_Calls.Contains(c)) continue;
				if (c.repeat > 0f) c.at += c.repeat;
				else s_Calls.Remove(c);
				MethodInfo m = Messages.Find(c.target.GetType(), c.method, null);
				if (m == null || m.GetParameters().Length != 0) {
					Debug.LogError("Trying to Invoke method: " + c.target.GetType().Name + "." + c.method + " couldn't be called.");
					continue;
				}
				Messages.Invoke(m, c.target, null);
			}
		}

		internal static void Reset() {
			s_Calls.Clear();
		}
	}
}
