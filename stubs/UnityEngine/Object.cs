// Unity engine stand-in: UnityEngine.Object, the base of every engine object, with Unity's
// "fake null" (a destroyed object compares equal to null), deferred Destroy, Instantiate and
// FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_LastInstanceID;
		readonly int m_InstanceID = System.Threading.Interlocked.Increment(ref s_LastInstanceID);
		string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public virtual string name {
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>Numbered in creation order, so hashing objects gives the same order every run.</summary>
		public int GetInstanceID() {
			return m_InstanceID;
		}

		internal static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y) {
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) {
			return !(x == y);
		}

		public static implicit operator bool(Object exists) {
			return !IsNull(exists);
		}

		public override bool Equals(object other) {
			if (other == null) return IsNull(this);
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode() {
			return GetInstanceID();
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>Destroyed at the end of the frame; it stays usable until then.</summary>
		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		/// <summary>Destroyed after t seconds of scaled game time (at the end of that frame).</summary>
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			World.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) return;
			World.DestroyNow(obj);
		}

		/// <summary>
		/// The flag is ignored in this stub, so assets are destroyed as well; Unity refuses to
		/// destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			DestroyImmediate(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) {
			return Cloner.Instantiate(original);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Cloner.Instantiate(original);
		}


		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in World.LiveObjects()) {
				if (!go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
		public AddComponentMenu(string menuName, int order) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
