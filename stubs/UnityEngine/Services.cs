// Stand-in for the Unity engine, so the game's code runs without it.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 unless the host sets them, unlike Unity, which reports the real
		/// screen size.
		/// </summary>
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}

	public static class SystemInfo { public static string deviceModel = "Phone"; }

	public static class Debug
	{
		public static void Log(object message) => Host.write(message);
		public static void LogWarning(object message) => Host.write("Warning: " + message);
		public static void LogError(object message) => Host.write("Error: " + message);
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// Only logs the address here, unlike Unity, which opens it in the default browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		public static void Quit() { Debug.Log("Application.Quit"); Host.Running = false; }

		public static string persistentDataPath => Directory.CreateDirectory(Host.DeviceRoot + "/data").FullName;

		public static NetworkReachability internetReachability => Host.Internet ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
	}

	// Kept in memory; Host.Reset() forgets them.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_prefs = new();
		static T get<T>(string key, T defaultValue) => s_prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => get(key, defaultValue);
		public static void SetInt(string key, int value) => s_prefs[key] = value;
		public static void DeleteAll() => s_prefs.Clear();
		public static void Save() {}
	}

	// Frame-based: every frame lasts 1/30 s.
	public static class Time
	{
		public static float deltaTime => 1f / 30f;
		public static int frameCount { get; internal set; }
		public static float time => frameCount / 30f;
		public static float realtimeSinceStartup => time;
	}

	// Nothing is drawn, so nothing is clicked.
	public static class GUI { public static bool Button(Rect position, Texture image) => false; }
}
