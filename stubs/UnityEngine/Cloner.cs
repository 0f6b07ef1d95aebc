// Unity engine stand-in: Object.Instantiate. It copies a GameObject hierarchy with its components'
// serialized field values (public or [SerializeField]; the stand-ins' own components keep all
// their state); references into the copied hierarchy point at the copies, other references stay.
// The copy's Awake and OnEnable run at once when it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static Object Instantiate(Object original) {
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			Component sourceComponent = original as Component;
			if (source == null && sourceComponent != null) source = sourceComponent.gameObject;
			if (source == null) {
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CreateTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			clone.m_ActiveInHierarchy = false;
			World.RefreshActive(clone);
			return sourceComponent != null ? (Object)map[sourceComponent] : clone;
		}

		// Builds the copy inactive, without running any script, so fields can be filled first.
		static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map) {
			GameObject go = new GameObject(source.name);
			go.m_ActiveInHierarchy = false;
			go.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) {
				World.RemoveRoot(go);
				go.transform.SetParent(parent, false);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_Children.ToArray())
				CreateTree(child.gameObject, go.transform, map);
			foreach (Component c in go.m_Components.ToArray())
				if (!(c is Transform)) World.ComponentAdded(c);
			return go;
		}

		static List<FieldInfo> FieldsOf(Type type) {
			List<FieldInfo> fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				bool stand_in = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(Flags)) {
					if (f.IsLiteral || f.IsInitOnly && !stand_in) continue;
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (stand_in || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) fields.Add(f);
				}
			}
			s_Fields[type] = fields;
			return fields;
		}

		/// <summary>Types of the stand-ins themselves (engine, NGUI, plugins) keep all their state in a copy.</summary>
		internal static bool IsStandIn(Type t) {
			string name = t.Assembly.GetName().Name;
			return name == "UnityEngine" || name == "NGUI" || name == "Plugins";
		}

		// Marks a value that Unity would not serialize: the copy keeps its own initial value.
		static readonly object Skip = new object();

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			foreach (FieldInfo f in FieldsOf(from.GetType())) {
				object value = CopyValue(f.GetValue(from), IsStandIn(f.DeclaringType), map);
				if (value != Skip) f.SetValue(to, value);
			}
		}

		static object CopyValue(object value, bool standIn, Dictionary<object, object> map) {
			// A null stays null, even in a field of a serializable class, which Unity's serializer
			// would fill with a new instance.
			if (value == null) return null;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null)) {
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (value is Delegate) return standIn ? value : Skip;
			if (type.IsValueType) return value;
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					object item = CopyValue(array.GetValue(i), standIn, map);
					copy.SetValue(item == Skip ? null : item, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					object copy = CopyValue(item, standIn, map);
					list.Add(copy == Skip ? null : copy);
				}
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) || IsStandIn(type)) {
				object copy;
				// Two fields holding one serializable object still share one copy here; Unity,
				// without SerializeReference, gives each field its own copy.
				if (map.TryGetValue(value, out copy)) return copy;
				copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return standIn ? value : Skip;
		}
	}
}
