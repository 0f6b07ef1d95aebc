// Unity engine stand-in: Component, Behaviour, MonoBehaviour and ScriptableObject.
// MonoBehaviour hosts coroutines and Invoke calls; its message methods (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy) are found by name and called by the engine loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject {
			get { return m_GameObject; }
		}

		public Transform transform {
			get { return m_GameObject == null ? null : m_GameObject.transform; }
		}

		public override string name {
			get { return m_GameObject == null ? base.name : m_GameObject.name; }
			set { if (m_GameObject == null) base.name = value; else m_GameObject.name = value; }
		}

		public Component GetComponent(Type type) {
			return m_GameObject.GetComponent(type);
		}

		public T GetComponent<T>() {
			return m_GameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
			m_GameObject.GetComponentsInChildren<T>(includeInactive, results);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			m_GameObject.BroadcastMessage(methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_EnableCalled;
		internal bool m_Started;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				World.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled {
			get { return m_EnableCalled; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		/// <summary>
		/// Runs the routine at once up to its first yield; the rest runs in later frames. The
		/// returned Coroutine can be yielded to wait for the routine's end.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			Scheduler.Step(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null) Scheduler.Stop(routine);
		}

		/// <summary>Calls the named method of this script after time seconds of scaled game time.</summary>
		public void Invoke(string methodName, float time) {
			Invoker.Add(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			Invoker.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke() {
			Invoker.Cancel(this, null);
		}

		public void CancelInvoke(string methodName) {
			Invoker.Cancel(this, methodName);
		}

	}

	/// <summary>A data object that lives outside the scene; Awake and OnEnable run in CreateInstance.</summary>
	public class ScriptableObject : Object
	{
		internal bool m_Enabled;

		public static ScriptableObject CreateInstance(string className) {
			Type type = TypeResolver.Find(className);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogWarning("Instance of " + className + " couldn't be created because there is no script with that name.");
				return null;
			}
			return CreateInstance(type);
		}

		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Call(so, "Awake");
			so.m_Enabled = true;
			Messages.Call(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject {
			return (T)CreateInstance(typeof(T));
		}
	}
}
