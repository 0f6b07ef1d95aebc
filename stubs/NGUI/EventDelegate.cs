// Part of the NGUI stand-in: EventDelegate, NGUI's callback entry kept in lists such as
// UIButton.onClick, UIToggle.onChange, UIInput.onChange/onSubmit and UITweener.onFinished.
// An entry wraps a `void()` callback, or (as a scene or prefab sets it) a script and the name of
// its method, and may be one-shot (dropped from its list after it runs).
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	/// <summary>Dropped from its list the first time the list is executed.</summary>
	public bool oneShot;

	// The method is looked up on the script when the entry runs, so a copy of the object (which
	// points at the copy of the script) calls its own.
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(Callback call) {
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName) {
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Runs the callback; false when there is none.</summary>
	public bool Execute() {
		Callback call = mCallback;
		if (call == null && mTarget != null) call = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethodName);
		if (call == null) return false;
		call();
		return true;
	}

	/// <summary>Forgets the callback; the entry stays in its list but does nothing.</summary>
	public void Clear() {
		mCallback = null;
		mTarget = null;
	}

	bool Holds(Callback call) {
		return mCallback != null && call != null && mCallback.Equals(call);
	}

	public override string ToString() {
		if (mCallback == null) return "[delegate]";
		return mCallback.Method.DeclaringType.Name + "/" + mCallback.Method.Name;
	}

	/// <summary>Empties the list and adds the callback (nothing is added for a null callback).</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback) {
		if (list == null) return null;
		list.Clear();
		if (callback == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) {
		return Add(list, callback, false);
	}

	/// <summary>Adds the callback unless an equal one is already in the list (that entry is returned).</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot) {
		if (list == null || callback == null) return null;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Holds(callback)) return existing;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	/// <summary>Removes the first entry holding an equal callback; true when one was removed.</summary>
	public static bool Remove(List<EventDelegate> list, Callback callback) {
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++) {
			if (list[i] != null && list[i].Holds(callback)) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs every entry that is in the list when the call starts and is still in it when its turn
	/// comes; one-shot entries are removed before they run. Entries added meanwhile wait for the
	/// next call.
	/// </summary>
	public static void Execute(List<EventDelegate> list) {
		if (list == null || list.Count == 0) return;
		EventDelegate[] snapshot = list.ToArray();
		foreach (EventDelegate del in snapshot) {
			if (del == null) continue;
			int index = list.IndexOf(del);
			if (index < 0) continue;
			if (del.oneShot) list.RemoveAt(index);
			del.Execute();
		}
	}

}
