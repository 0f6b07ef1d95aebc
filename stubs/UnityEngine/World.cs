// Unity engine stand-in: the live objects and their lifecycle. Awake and OnEnable run when an
// object first becomes active, Start before the script's first Update, OnDisable and OnDestroy on
// deactivation and destruction; Destroy waits for the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class World
	{
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
		static readonly List<Behaviour> s_Updates = new List<Behaviour>();
		static readonly List<Behaviour> s_LateUpdates = new List<Behaviour>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

		internal static void AddRoot(GameObject go) {
			if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) {
			s_Roots.Remove(go);
		}

		internal static int RootIndex(GameObject go) {
			return s_Roots.IndexOf(go);
		}

		internal static List<GameObject> Roots() {
			return new List<GameObject>(s_Roots);
		}

		/// <summary>Every live scene object, depth-first from the roots in order.</summary>
		internal static IEnumerable<GameObject> LiveObjects() {
			foreach (GameObject root in s_Roots.ToArray())
				foreach (GameObject go in Tree(root))
					yield return go;
		}

		internal static IEnumerable<GameObject> Tree(GameObject go) {
			if (go.m_Destroyed) yield break;
			yield return go;
			foreach (Transform child in go.transform.m_Children.ToArray())
				foreach (GameObject g in Tree(child.gameObject))
					yield return g;
		}

		// -------- activation --------

		internal static void RefreshActive(GameObject go) {
			Transform parent = go.transform.parent;
			bool parentActive = parent == null ? !go.m_IsAsset : parent.gameObject.m_ActiveInHierarchy;
			bool active = go.m_ActiveSelf && parentActive && !go.m_Destroyed;
			if (active == go.m_ActiveInHierarchy) return;
			if (active) Activate(go);
			else Deactivate(go);
		}

		static void Activate(GameObject go) {
			go.m_ActiveInHierarchy = true;
			foreach (Component c in go.m_Components.ToArray()) {
				if (!go.m_ActiveInHierarchy) return;
				Behaviour b = c as Behaviour;
				if (b != null && !b.m_Destroyed) BecameActive(b);
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) {
				if (!go.m_ActiveInHierarchy) return;
				if (child.gameObject.m_ActiveSelf && !child.gameObject.m_ActiveInHierarchy) Activate(child.gameObject);
			}
		}

		static void Deactivate(GameObject go) {
			go.m_ActiveInHierarchy = false;
			foreach (Component c in go.m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Scheduler.StopAll(mb);
				Behaviour b = c as Behaviour;
				if (b != null && b.m_EnableCalled) {
					b.m_EnableCalled = false;
					Messages.Call(b, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveInHierarchy) Deactivate(child.gameObject);
		}

		static void BecameActive(Behaviour b) {
			if (!b.m_Awoken) {
				b.m_Awoken = true;
				Messages.Call(b, "Awake");
			}
			if (b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && b.gameObject.m_ActiveInHierarchy) {
				b.m_EnableCalled = true;
				Messages.Call(b, "OnEnable");
				if (!b.m_Started && !s_PendingStart.Contains(b)) s_PendingStart.Add(b);
			}
		}

		internal static void ComponentAdded(Component c) {
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (Messages.Has(b.GetType(), "Update")) s_Updates.Add(b);
			if (Messages.Has(b.GetType(), "LateUpdate")) s_LateUpdates.Add(b);
			if (c.gameObject.m_ActiveInHierarchy) BecameActive(b);
		}

		internal static void EnabledChanged(Behaviour b) {
			if (!b.m_Awoken || b.m_Destroyed || !b.gameObject.m_ActiveInHierarchy) return;
			if (b.m_Enabled && !b.m_EnableCalled) {
				b.m_EnableCalled = true;
				Messages.Call(b, "OnEnable");
				if (!b.m_Started && !s_PendingStart.Contains(b)) s_PendingStart.Add(b);
			} else if (!b.m_Enabled && b.m_EnableCalled) {
				b.m_EnableCalled = false;
				Messages.Call(b, "OnDisable");
			}
		}

		// -------- frame phases --------

		internal static void RunStarts() {
			if (s_PendingStart.Count == 0) return;
			Behaviour[] pending = s_PendingStart.ToArray();
			foreach (Behaviour b in pending) {
				if (b.m_Destroyed) { s_PendingStart.Remove(b); continue; }
				if (!b.m_EnableCalled || b.m_Started) continue;
				s_PendingStart.Remove(b);
				b.m_Started = true;
				object result = Messages.Call(b, "Start");
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if (routine != null && b is MonoBehaviour) ((MonoBehaviour)b).StartCoroutine(routine);
			}
		}

		internal static void RunUpdates() {
			RunEach(s_Updates, "Update");
		}

		internal static void RunLateUpdates() {
			RunEach(s_LateUpdates, "LateUpdate");
		}

		static void RunEach(List<Behaviour> list, string message) {
			list.RemoveAll(b => b.m_Destroyed);
			foreach (Behaviour b in list.ToArray())
				if (b.m_Started && b.m_EnableCalled && !b.m_Destroyed) Messages.Call(b, message);
		}

		// -------- destruction --------

		internal static void QueueDestroy(Object obj, float delay) {
			if (obj.m_DestroyQueued && delay <= 0f) {
				for (int i = 0; i < s_DestroyQueue.Count; i++)
					if (ReferenceEquals(s_DestroyQueue[i].Key, obj) && s_DestroyQueue[i].Value > Time.time)
						s_DestroyQueue[i] = new KeyValuePair<Object, float>(obj, Time.time);
				return;
			}
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void ProcessDestroyQueue() {
			if (s_DestroyQueue.Count == 0) return;
			List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(e => e.Value <= Time.time);
			s_DestroyQueue.RemoveAll(e => e.Value <= Time.time);
			foreach (KeyValuePair<Object, float> e in due)
				if (!e.Key.m_Destroyed) DestroyNow(e.Key);
		}

		internal static void DestroyNow(Object obj) {
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Transform t = obj as Transform;
			if (t != null) { DestroyGameObject(t.gameObject); return; }
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			ScriptableObject so = obj as ScriptableObject;
			if (so != null) {
				so.m_Destroyed = true;
				if (so.m_Enabled) { so.m_Enabled = false; Messages.Call(so, "OnDisable"); }
				Messages.Call(so, "OnDestroy");
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go) {
			if (go.m_ActiveInHierarchy) Deactivate(go);
			foreach (GameObject g in new List<GameObject>(Tree(go))) {
				foreach (Component c in g.m_Components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) { Scheduler.StopAll(mb); Invoker.Cancel(mb, null); }
					Behaviour b = c as Behaviour;
					if (b != null && b.m_Awoken && !b.m_Destroyed) Messages.Call(b, "OnDestroy");
				}
			}
			Transform parent = go.transform.parent;
			if (parent != null) parent.m_Children.Remove(go.transform);
			else s_Roots.Remove(go);
			foreach (GameObject g in new List<GameObject>(Tree(go))) {
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) { Scheduler.StopAll(mb); Invoker.Cancel(mb, null); }
			Behaviour b = c as Behaviour;
			if (b != null) {
				if (b.m_EnableCalled) { b.m_EnableCalled = false; Messages.Call(b, "OnDisable"); }
				if (b.m_Awoken) Messages.Call(b, "OnDestroy");
			}
			c.m_Destroyed = true;
			if (c.gameObject != null) c.gameObject.m_Components.Remove(c);
		}

		/// <summary>Destroys every root object that was not kept with DontDestroyOnLoad.</summary>
		internal static void UnloadScene() {
			foreach (GameObject root in s_Roots.ToArray())
				if (!root.m_DontDestroyOnLoad) DestroyNow(root);
		}

		/// <summary>Destroys every object and forgets every pending call; time starts again.</summary>
		internal static void Reset() {
			foreach (GameObject root in s_Roots.ToArray()) DestroyNow(root);
			s_Roots.Clear();
			s_PendingStart.Clear();
			s_Updates.Clear();
			s_LateUpdates.Clear();
			s_DestroyQueue.Clear();
		}
	}
}
