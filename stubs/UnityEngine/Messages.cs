// Unity engine stand-in: calling scripts' message methods by name (Awake, Update, SendMessage,
// Invoke...), and finding script classes by name. As in Unity, an exception thrown by a script is
// logged and the engine carries on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_Cache = new Dictionary<(Type, string, Type), MethodInfo>();

		/// <summary>The method of that name declared on the type or a base type, the most derived first.</summary>
		internal static MethodInfo Find(Type type, string name, Type argType) {
			(Type, string, Type) key = (type, name, argType);
			MethodInfo found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))) {
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_Cache[key] = found;
			return found;
		}

		internal static bool Has(Type type, string name) {
			return Find(type, name, null) != null;
		}

		internal static object Call(Object target, string name) {
			MethodInfo m = Find(target.GetType(), name, null);
			if (m == null || m.GetParameters().Length != 0) return null;
			return Invoke(m, target, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}

		/// <summary>Calls the method on every script of the object that has it; true when one had it.</summary>
		internal static bool Send(GameObject go, string name, object value) {
			bool received = false;
			foreach (Component c in go.m_Components.ToArray()) {
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Find(c.GetType(), name, value == null ? null : value.GetType());
				if (m == null) continue;
				received = true;
				Invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			return received;
		}
	}

	internal static class TypeResolver
	{
		static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

		/// <summary>A class by its full name (the game's are in no namespace) or an engine class by its name.</summary>
		internal static Type Find(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			Type found;
			if (s_Cache.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				if (a.IsDynamic) continue;
				found = a.GetType(name, false);
				if (found != null) break;
			}
			if (found == null) found = typeof(Object).Assembly.GetType("UnityEngine." + name, false);
			if (found != null) s_Cache[name] = found;
			return found;
		}
	}
}
