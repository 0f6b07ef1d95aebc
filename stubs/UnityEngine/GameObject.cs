// Unity engine stand-in: GameObject, a named holder of components with an active flag.
// Adding a component to an active object runs its Awake and OnEnable at once, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_ActiveInHierarchy;
		internal bool m_IsAsset;
		internal bool m_DontDestroyOnLoad;
		readonly Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_ActiveInHierarchy = true;
			World.AddRoot(this);
		}

		public Transform transform {
			get { return m_Transform; }
		}

		public bool activeSelf {
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy {
			get { return m_ActiveInHierarchy; }
		}

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			World.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType) {
			if (componentType == null) throw new ArgumentNullException("componentType");
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
				throw new ArgumentException("AddComponent: " + componentType.Name + " is not a component type that can be added");
			// Components named by RequireComponent are not added here, unlike Unity, which adds
			// them too.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			World.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T GetComponent<T>() {
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			Collect(this, includeInactive, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			Collect(this, includeInactive, list, false);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
			results.Clear();
			Collect(this, includeInactive, results, false);
		}

		// Depth-first, pre-order: the object itself, then each child in sibling order.
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly) {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components) {
				if (c is T && !c.m_Destroyed) {
					list.Add((T)(object)c);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) {
				Collect(child.gameObject, includeInactive, list, firstOnly);
				if (firstOnly && list.Count > 0) return;
			}
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the named method on every script of this object that has it.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object parameter) {
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		/// <summary>Calls the named method on every script of this object and its active children.</summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter) {
			if (!go.activeInHierarchy) return false;
			bool received = Messages.Send(go, methodName, parameter);
			foreach (Transform child in go.transform.m_Children.ToArray())
				received |= Broadcast(child.gameObject, methodName, parameter);
			return received;
		}
	}
}
