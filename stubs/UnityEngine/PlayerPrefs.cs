// Unity engine stand-in: PlayerPrefs, kept in playerprefs.json in the data folder
// (EngineSettings.DataFolder) and written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_Store;

		static string FilePath {
			get { return Path.Combine(EngineSettings.DataFolder, "playerprefs.json"); }
		}

		static Store Prefs {
			get {
				if (s_Store == null) {
					s_Store = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store()
						: new Store();
				}
				return s_Store;
			}
		}

		internal static void Forget() {
			s_Store = null;
		}

		public static void Save() {
			Directory.CreateDirectory(EngineSettings.DataFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		static void Remove(string key) {
			Prefs.ints.Remove(key);
			Prefs.floats.Remove(key);
			Prefs.strings.Remove(key);
		}

		public static void SetInt(string key, int value) {
			Remove(key);
			Prefs.ints[key] = value;
			// Writes the file on every change in this stub; Unity keeps changes in memory until
			// Save or the application quits.
			Save();
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			int value;
			return Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetFloat(string key, float value) {
			Remove(key);
			Prefs.floats[key] = value;
			Save();
		}

		public static float GetFloat(string key, float defaultValue) {
			float value;
			return Prefs.floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) {
			Remove(key);
			Prefs.strings[key] = value;
			Save();
		}

		public static string GetString(string key) {
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue) {
			string value;
			return Prefs.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key) {
			return Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			Remove(key);
			Save();
		}

		public static void DeleteAll() {
			s_Store = new Store();
			Save();
		}
	}
}
