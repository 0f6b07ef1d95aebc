// Unity engine stand-in: building a scene or a prefab, the part Unity does from its scene and
// prefab files. One rule for both: the root objects are made inactive with their scripts, the
// values a scene sets are given, then every serialized reference field still null gets an object:
// a project script type the scene already has is shared; any other component type gets a new child
// GameObject named after the field, carrying that component and wired by the same rule. Then the
// roots are activated, so Awake, OnEnable and Start run in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class SceneBuilder
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 8;

		readonly bool m_Asset;
		readonly List<GameObject> m_Roots = new List<GameObject>();
		readonly Dictionary<object, int> m_Depth = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly List<Component> m_Shared = new List<Component>();
		readonly HashSet<KeyValuePair<object, string>> m_Given = new HashSet<KeyValuePair<object, string>>(new GivenComparer());

		public SceneBuilder() : this(false) { }

		internal SceneBuilder(bool asset) {
			m_Asset = asset;
		}

		/// <summary>A new root object, inactive until Finish, carrying the given components.</summary>
		public GameObject Root(string name, params Type[] components) {
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (m_Asset) {
				go.m_IsAsset = true;
				World.RemoveRoot(go);
				go.m_ActiveSelf = true;
				go.m_ActiveInHierarchy = false;
			}
			m_Roots.Add(go);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		/// <summary>A new child object of parent carrying the given components.</summary>
		public GameObject Child(GameObject parent, string name, params Type[] components) {
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.m_IsAsset = parent.m_IsAsset;
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		/// <summary>
		/// Sets a field or property of a component or object, as a scene's inspector would; a field
		/// given this way, null included, is left as it is by the wiring.
		/// </summary>
		public void Set(object target, string member, object value) {
			Type type = target.GetType();
			m_Given.Add(Key(target, member));
			FieldInfo f = FindField(type, member);
			if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
			PropertyInfo p = type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p == null) throw new ArgumentException(type.Name + " has no member " + member);
			p.SetValue(target, Convert(value, p.PropertyType));
		}

		static KeyValuePair<object, string> Key(object target, string member) {
			return new KeyValuePair<object, string>(target, member);
		}

		sealed class GivenComparer : IEqualityComparer<KeyValuePair<object, string>>
		{
			public bool Equals(KeyValuePair<object, string> a, KeyValuePair<object, string> b) {
				return ReferenceEquals(a.Key, b.Key) && a.Value == b.Value;
			}

			public int GetHashCode(KeyValuePair<object, string> k) {
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(k.Key) ^ k.Value.GetHashCode();
			}
		}

		static FieldInfo FindField(Type type, string name) {
			for (Type t = type; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, Flags);
				if (f != null) return f;
			}
			return null;
		}

		static object Convert(object value, Type type) {
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
			if (value is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)value).GetComponent(type);
			if (value is Component && type == typeof(GameObject)) return ((Component)value).gameObject;
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The first component of that type on the objects built so far.</summary>
		public Component Find(Type type) {
			foreach (GameObject root in m_Roots)
				foreach (GameObject go in World.Tree(root)) {
					Component c = go.GetComponent(type);
					if (c != null) return c;
				}
			return null;
		}

		/// <summary>Wires the null fields, then activates the roots (a prefab stays an inactive asset).</summary>
		public GameObject Finish() {
			Wire();
			if (!m_Asset)
				foreach (GameObject root in m_Roots) root.SetActive(true);
			return m_Roots.Count > 0 ? m_Roots[0] : null;
		}

		void Wire() {
			Queue<Component> queue = new Queue<Component>();
			foreach (GameObject root in m_Roots)
				foreach (GameObject go in World.Tree(root))
					foreach (Component c in go.m_Components) {
						queue.Enqueue(c);
						if (!Cloner.IsStandIn(c.GetType())) m_Shared.Add(c);
					}
			while (queue.Count > 0) {
				Component c = queue.Dequeue();
				int depth;
				m_Depth.TryGetValue(c, out depth);
				WireFields(c, c.gameObject, "", depth, queue);
			}
		}

		void WireFields(object owner, GameObject ownerObject, string prefix, int depth, Queue<Component> queue) {
			bool standIn = Cloner.IsStandIn(owner.GetType());
			for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Flags)) {
					if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!(f.IsPublic || (!standIn && f.IsDefined(typeof(SerializeField), false)))) continue;
					object value = f.GetValue(owner);
					// A given value stays, except that a given array or list still has its missing elements wired.
					if (m_Given.Contains(Key(owner, f.Name)) && !(value is IList)) continue;
					object wired = WireValue(value, f.FieldType, prefix + f.Name, ownerObject, depth, queue, owner);
					if (!ReferenceEquals(wired, value)) f.SetValue(owner, wired);
				}
			}
		}

		object WireValue(object value, Type type, string name, GameObject ownerObject, int depth, Queue<Component> queue, object owner) {
			if (type == typeof(string)) return value ?? "";
			if (type.IsArray) {
				Type element = type.GetElementType();
				if (!Wirable(element)) return value;
				Array array = (Array)value ?? Array.CreateInstance(element, 0);
				for (int i = 0; i < array.Length; i++)
					if (IsMissing(array.GetValue(i)))
						array.SetValue(NewValue(element, name + "[" + i + "]", ownerObject, depth, queue, false), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				Type element = type.GetGenericArguments()[0];
				if (!Wirable(element)) return value;
				IList list = (IList)value ?? (IList)Activator.CreateInstance(type);
				for (int i = 0; i < list.Count; i++)
					if (IsMissing(list[i]))
						list[i] = NewValue(element, name + "[" + i + "]", ownerObject, depth, queue, false);
				return list;
			}
			if (!Wirable(type) || !IsMissing(value)) return value;
			if (typeof(Component).IsAssignableFrom(type) && !Cloner.IsStandIn(type)) {
				Component shared = m_Shared.Find(c => type.IsInstanceOfType(c) && !ReferenceEquals(c, owner));
				if (shared != null) return shared;
			}
			return NewValue(type, name, ownerObject, depth, queue, true);
		}

		static bool IsMissing(object value) {
			return value == null || (value is Object && Object.IsNull((Object)value));
		}

		static bool Wirable(Type type) {
			if (type == typeof(GameObject) || type == typeof(Transform)) return true;
			if (typeof(Component).IsAssignableFrom(type)) return !type.IsAbstract;
			if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsValueType) return false;
			return type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null;
		}

		object NewValue(Type type, string name, GameObject ownerObject, int depth, Queue<Component> queue, bool share) {
			if (depth >= MaxDepth) return null;
			if (!typeof(Object).IsAssignableFrom(type)) {
				object instance = Activator.CreateInstance(type);
				WireFields(instance, ownerObject, name + ".", depth + 1, queue);
				return instance;
			}
			GameObject child = null;
			Transform existing = ownerObject.transform.Find(name);
			if (existing != null && existing.parent == ownerObject.transform) child = existing.gameObject;
			if (child == null) child = Child(ownerObject, name);
			if (type == typeof(GameObject)) return child;
			if (type == typeof(Transform)) return child.transform;
			Component component = child.GetComponent(type);
			if (component == null) {
				component = child.AddComponent(type);
				m_Depth[component] = depth + 1;
				queue.Enqueue(component);
				if (share && !Cloner.IsStandIn(type)) m_Shared.Add(component);
			}
			return component;
		}

		// -------- prefab descriptions --------

		/// <summary>
		/// Builds a prefab from its description (a "*.prefab.json" file under Resources): an object
		/// {"name", "components": [type names], "animations": [clip names of its Animation],
		/// "set": {"Type.member": value}, "active": false for an object that starts inactive,
		/// "children": [objects]}. A child may say "prefab": "path" to be built from the description
		/// at that Resources path first (its "@" paths then start at that child), then named and
		/// given more by its own entries. A value is a number, text or true/false; {"length": n}
		/// for an array or list of n elements wired by the rule; [values] for an array or list of
		/// those values; "@path" for the object at that path below the prefab's root ("@" for the
		/// root); "res:path" for a Resources asset; {"target": "@path", "method": name} for an
		/// event entry (a button's onClick) calling that method of the first script there that has it.
		/// </summary>
		internal static GameObject BuildPrefab(string json) {
			SceneBuilder builder = new SceneBuilder(true);
			List<(GameObject root, GameObject go, JsonElement set)> sets = new List<(GameObject, GameObject, JsonElement)>();
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				JsonElement node = doc.RootElement;
				GameObject root = builder.Root(node.GetProperty("name").GetString());
				builder.Describe(root, root, node, sets);
			}
			foreach ((GameObject root, GameObject go, JsonElement set) s in sets)
				builder.ApplySets(s.root, s.go, s.set);
			return builder.Finish();
		}

		static Type[] ComponentTypes(JsonElement node) {
			List<Type> types = new List<Type>();
			JsonElement list;
			if (node.TryGetProperty("components", out list))
				foreach (JsonElement e in list.EnumerateArray()) {
					Type t = TypeResolver.Find(e.GetString());
					if (t == null) throw new ArgumentException("Unknown component type " + e.GetString());
					types.Add(t);
				}
			return types.ToArray();
		}

		/// <summary>Gives go what the node describes; its "set" entries are kept for later, with the root their "@" paths start at.</summary>
		void Describe(GameObject go, GameObject root, JsonElement node, List<(GameObject root, GameObject go, JsonElement set)> sets) {
			JsonElement prefab;
			if (node.TryGetProperty("prefab", out prefab)) {
				string file = Path.Combine(EngineSettings.ResourcesFolder, prefab.GetString() + ".prefab.json");
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
					Describe(go, go, doc.RootElement, sets);
			}
			foreach (Type t in ComponentTypes(node)) go.AddComponent(t);
			JsonElement clips;
			if (node.TryGetProperty("animations", out clips)) {
				Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
				foreach (JsonElement clip in clips.EnumerateArray())
					animation.AddClip(new AnimationClip { name = clip.GetString() }, clip.GetString());
			}
			JsonElement set;
			if (node.TryGetProperty("set", out set)) sets.Add((root, go, set.Clone()));
			JsonElement children;
			if (node.TryGetProperty("children", out children))
				foreach (JsonElement child in children.EnumerateArray())
					Describe(Child(go, child.GetProperty("name").GetString()), root, child, sets);
			JsonElement active;
			if (node.TryGetProperty("active", out active) && active.ValueKind == JsonValueKind.False) go.SetActive(false);
		}

		void ApplySets(GameObject root, GameObject go, JsonElement set) {
			foreach (JsonProperty p in set.EnumerateObject()) {
				int dot = p.Name.IndexOf('.');
				Type type = TypeResolver.Find(p.Name.Substring(0, dot));
				object target = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
				if (target == null) throw new ArgumentException(go.name + " has no " + p.Name.Substring(0, dot));
				string member = p.Name.Substring(dot + 1);
				Set(target, member, Value(root, target, member, p.Value));
			}
		}

		static object Value(GameObject root, object target, string member, JsonElement v) {
			switch (v.ValueKind) {
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			case JsonValueKind.Number: return v.GetDouble();
			case JsonValueKind.Object:
				JsonElement method;
				if (v.TryGetProperty("method", out method))
					return Call(FindField(target.GetType(), member).FieldType, (GameObject)Value(root, target, member, v.GetProperty("target")), method.GetString());
				return Sequence(FindField(target.GetType(), member).FieldType, v.GetProperty("length").GetInt32(), null);
			case JsonValueKind.Array:
				List<object> items = new List<object>();
				foreach (JsonElement item in v.EnumerateArray()) items.Add(Value(root, target, member, item));
				return Sequence(FindField(target.GetType(), member).FieldType, items.Count, items);
			case JsonValueKind.String:
				string s = v.GetString();
				if (s.StartsWith("@")) {
					Transform t = s == "@" ? root.transform : root.transform.Find(s.Substring(1));
					if (t == null) throw new ArgumentException("No object " + s + " in prefab " + root.name);
					return t.gameObject;
				}
				if (s.StartsWith("res:")) return Resources.Load(s.Substring(4));
				return s;
			default: return null;
			}
		}

		/// <summary>An entry of the list's element type (NGUI's EventDelegate) made from a script and its method's name.</summary>
		static object Call(Type listType, GameObject go, string method) {
			Type element = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				if (script.GetType().GetMethod(method, Type.EmptyTypes) != null) return Activator.CreateInstance(element, script, method);
			throw new ArgumentException("No script on " + go.name + " has a method " + method);
		}

		/// <summary>An array or List of that type with n elements: the given items, or nulls for the wiring.</summary>
		static IList Sequence(Type type, int n, List<object> items) {
			bool array = type.IsArray;
			Type element = array ? type.GetElementType() : type.GetGenericArguments()[0];
			IList list = array ? Array.CreateInstance(element, n) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < n; i++) {
				object item = items == null ? null : Convert(items[i], element);
				if (array) list[i] = item;
				else list.Add(item);
			}
			return list;
		}
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static Dictionary<string, string> s_Placeholders;

		public static Object Load(string path) {
			return Load(path, null);
		}

		/// <summary>
		/// A text file under the Resources folder is a TextAsset; a "*.prefab.json" description
		/// gives a prefab; art that is not shipped is a blank placeholder of the type that
		/// placeholders.json names for its folder. Anything else is null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) {
			string key = path + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.Name);
			Object found;
			if (s_Loaded.TryGetValue(key, out found) && found != null) return found;
			found = Find(path, systemTypeInstance);
			s_Loaded[key] = found;
			return found;
		}

		static Object Find(string path, Type type) {
			string root = EngineSettings.ResourcesFolder;
			string file = Path.Combine(root, path);
			if (type == null || type == typeof(GameObject)) {
				if (File.Exists(file + ".prefab.json")) return SceneBuilder.BuildPrefab(File.ReadAllText(file + ".prefab.json"));
			}
			if (type == null || type == typeof(TextAsset)) {
				foreach (string ext in new[] { ".txt", ".json", ".bytes", ".csv" })
					if (File.Exists(file + ext)) return new TextAsset(Path.GetFileName(path), File.ReadAllText(file + ext));
				if (type == typeof(TextAsset)) return null;
			}
			return Placeholder(path, type);
		}

		static Object Placeholder(string path, Type type) {
			if (s_Placeholders == null) {
				string file = Path.Combine(EngineSettings.ResourcesFolder, "placeholders.json");
				s_Placeholders = File.Exists(file)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
					: new Dictionary<string, string>();
			}
			if (type == null) {
				string best = null;
				foreach (string prefix in s_Placeholders.Keys)
					if (path.StartsWith(prefix) && (best == null || prefix.Length > best.Length)) best = prefix;
				if (best == null) return null;
				type = TypeResolver.Find(s_Placeholders[best]);
			}
			if (type == null) return null;
			string name = Path.GetFileName(path);
			if (typeof(Component).IsAssignableFrom(type)) {
				SceneBuilder builder = new SceneBuilder(true);
				builder.Root(name, type);
				return builder.Finish();
			}
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			return new AsyncOperation();
		}
	}
}
