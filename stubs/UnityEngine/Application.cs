// Unity engine stand-in: Application (scene loading through the scene table, the data folder),
// Debug printing to the console with its level, and the stand-in's settings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// The stand-in's settings, read from the environment unless set in code:
	/// NOMADS_DATA, the folder holding PlayerPrefs and persistentDataPath (default ~/.nomads);
	/// NOMADS_SERVER, the address that replaces the game server address the code names
	/// (https://game-server.example/), e.g. http://127.0.0.1:5080/;
	/// NOMADS_RESOURCES, the Resources folder (default: Resources beside the program);
	/// NOMADS_SEED, a seed for UnityEngine.Random, so a run repeats (default: none).
	/// </summary>
	public static class EngineSettings
	{
		public const string CodeServerAddress = "https://game-server.example/";

		static string s_DataFolder, s_ServerAddress;

		public static string DataFolder {
			get {
				if (s_DataFolder == null)
					s_DataFolder = Environment.GetEnvironmentVariable("NOMADS_DATA")
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nomads");
				return s_DataFolder;
			}
			set { s_DataFolder = value; PlayerPrefs.Forget(); }
		}

		public static string ServerAddress {
			get { return s_ServerAddress ?? Environment.GetEnvironmentVariable("NOMADS_SERVER"); }
			set { s_ServerAddress = value; }
		}

		public static string ResourcesFolder {
			get {
				return Environment.GetEnvironmentVariable("NOMADS_RESOURCES")
					?? Path.Combine(AppContext.BaseDirectory, "Resources");
			}
		}
	}

	/// <summary>Scene name -> the code that builds it (the player's scene table fills this).</summary>
	public static class Scenes
	{
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();

		public static void Register(string name, Action build) {
			s_Scenes[name] = build;
		}

		public static bool Has(string name) {
			return s_Scenes.ContainsKey(name);
		}

		/// <summary>Destroys the current scene (but what DontDestroyOnLoad keeps) and builds the named one.</summary>
		public static void Load(string name) {
			Action build;
			if (!s_Scenes.TryGetValue(name, out build)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			World.UnloadScene();
			build();
		}
	}

	public sealed class Application
	{
		static string s_PendingLevel;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void Log(string message, string stackTrace, LogType type) {
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(message, stackTrace, type);
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) {
			s_PendingLevel = name;
		}

		internal static void LoadPendingLevel() {
			if (s_PendingLevel == null) return;
			string name = s_PendingLevel;
			s_PendingLevel = null;
			Scenes.Load(name);
		}

		internal static void Reset() {
			s_PendingLevel = null;
		}

		public static string persistentDataPath {
			get {
				string path = Path.Combine(EngineSettings.DataFolder, "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int targetFrameRate { get; set; }

		/// <summary>No browser here: the address is printed.</summary>
		public static void OpenURL(string url) {
			Debug.Log("[Application] OpenURL " + url);
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public sealed class Debug
	{
		public static void Log(object message) {
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message) {
			Write(LogType.Warning, message);
		}

		public static void LogError(object message) {
			Write(LogType.Error, message);
		}

		public static void LogException(Exception exception) {
			Write(LogType.Exception, exception);
		}

		/// <summary>The editor's pause; nothing to do here.</summary>
		public static void Break() { }

		static void Write(LogType type, object message) {
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(type + ": " + text);
			Application.Log(text, "", type);
		}
	}
}
