// The player's commands: show the screen, tap or long-press an object, type into an input, wait.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
	/// <summary>Runs one command; false when it could not be done (no such object, not tappable, a bad command).</summary>
	public static bool Run(string line) {
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (verb) {
		case "show":
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
				foreach (string shown in Show(root, root.name, 0)) Console.WriteLine(shown);
			break;
		case "tap":
			if (rest.Length == 0) {
				UICamera.TapNothing();
				break;
			}
			GameObject target = Find(rest);
			if (target == null) Console.WriteLine("no object \"" + rest + "\"");
			else if (!UICamera.Tap(target)) Console.WriteLine("\"" + rest + "\" cannot be tapped");
			else break;
			return false;
		case "press":
			GameObject held = Find(rest);
			if (held == null) Console.WriteLine("no object \"" + rest + "\"");
			else if (!UICamera.Press(held)) Console.WriteLine("\"" + rest + "\" cannot be pressed");
			else {
				// Held a second, past a long press's half second, then let go.
				EngineLoop.Run(1f);
				UICamera.Release();
				break;
			}
			return false;
		case "type":
			return Type(rest);
		case "wait":
			float seconds;
			if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) EngineLoop.Run(seconds);
			else Console.WriteLine("wait <seconds>");
			break;
		default:
			Console.WriteLine("commands: show, tap <name or path>, tap (on empty space), press <name or path>, type <name or path> <text>, wait <seconds>, quit");
			return false;
		}
		return true;
	}

	static bool Tappable(GameObject go) {
		Collider c = go.GetComponent<Collider>();
		return go.activeInHierarchy && c != null && c.enabled;
	}

	/// <summary>
	/// The active objects under go, indented; an object is listed when it or something below it
	/// shows a text or a sprite (by its name, in brackets) or can be tapped. Something that can be tapped shows where it is on screen.
	/// Siblings of one name are told apart as name#1, name#2...
	/// </summary>
	static List<string> Show(GameObject go, string name, int depth) {
		List<string> lines = new List<string>();
		if (!go.activeInHierarchy) return lines;
		List<string> below = new List<string>();
		for (int i = 0; i < go.transform.childCount; i++) {
			GameObject child = go.transform.GetChild(i).gameObject;
			below.AddRange(Show(child, Numbered(go.transform, child.transform), depth + 1));
		}
		UILabel label = go.GetComponent<UILabel>();
		string text = label != null && label.enabled && !string.IsNullOrEmpty(label.text) ? label.text : null;
		UISprite sprite = go.GetComponent<UISprite>();
		string art = sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName) ? sprite.spriteName : null;
		bool tap = Tappable(go);
		if (text == null && art == null && !tap && below.Count == 0) return lines;
		StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(name);
		if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
		if (art != null) sb.Append(" (").Append(art).Append(')');
		if (tap) {
			Vector3 p = go.transform.position;
			sb.Append(" [tap] at ").Append(Mathf.RoundToInt(p.x)).Append(',').Append(Mathf.RoundToInt(p.y));
		}
		lines.Add(sb.ToString());
		lines.AddRange(below);
		return lines;
	}

	/// <summary>The child's name, with #k when it shares the name with other children.</summary>
	static string Numbered(Transform parent, Transform child) {
		int count = 0, index = 0;
		for (int i = 0; i < parent.childCount; i++) {
			if (parent.GetChild(i).name != child.name) continue;
			count++;
			if (parent.GetChild(i) == child) index = count;
		}
		return count > 1 ? child.name + "#" + index : child.name;
	}

	/// <summary>The k-th child of that name ("name#k"), or the first one.</summary>
	static Transform Child(Transform parent, string name) {
		int k = 1, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
		else k = 1;
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).name == name && --k == 0) return parent.GetChild(i);
		return null;
	}

	/// <summary>An active object by a path of names from a root, or by its name or name#k as show lists it (tappable ones first).</summary>
	static GameObject Find(string nameOrPath) {
		GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
		if (nameOrPath.Contains("/")) {
			string[] parts = nameOrPath.Split('/');
			foreach (GameObject root in roots) {
				if (root.name != parts[0] || !root.activeInHierarchy) continue;
				Transform t = root.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = Child(t, parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		GameObject found = null;
		foreach (GameObject root in roots)
			foreach (Transform t in root.GetComponentsInChildren<Transform>()) {
				if (t.name != nameOrPath && (t.parent == null || Numbered(t.parent, t) != nameOrPath)) continue;
				if (Tappable(t.gameObject)) return t.gameObject;
				if (found == null) found = t.gameObject;
			}
		return found;
	}

	/// <summary>"type &lt;name or path&gt; &lt;text&gt;": the longest leading words naming an input field.</summary>
	static bool Type(string rest) {
		string[] words = rest.Split(' ');
		for (int n = words.Length - 1; n >= 1; n--) {
			GameObject go = Find(string.Join(" ", words, 0, n));
			UIInput input = go == null ? null : go.GetComponent<UIInput>();
			if (input == null) continue;
			input.value = string.Join(" ", words, n, words.Length - n);
			return true;
		}
		Console.WriteLine("no input field in \"" + rest + "\"");
		return false;
	}
}
