// Stand-in for UnityEngine.Application, Debug, PlayerPrefs, Input, Screen, SystemInfo and their enums (a desktop player without devices).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}
	public enum ThreadPriority { BelowNormal = 1, Normal = 2, High = 4 }
	public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { Space = 32, A = 97, J = 106, K = 107, P = 112, Z = 122, Escape = 27, RightShift = 303, LeftShift = 304 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "DrakeAndSully");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		/// <summary>
		/// This property and systemLanguage give fixed answers, while Unity reports the platform
		/// and language the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.OSXPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineHost.ScenesInBuild.Contains(levelName); }
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
		/// <summary>
		/// Only sets QuitRequested for the host to read, while Unity's Quit ends the player and
		/// sends OnApplicationQuit.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 0); }
		// Nothing is drawn: writes an empty file where the player would write the PNG.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			string p = Path.GetFullPath(filename);
			Directory.CreateDirectory(Path.GetDirectoryName(p));
			File.WriteAllBytes(p, new byte[0]);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
		/// <summary>
		/// Draws nothing, where Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class PlayerPrefs
	{
		// Values by key (int, float or string), kept in PlayerPrefs.json under Application.persistentDataPath.
		internal static Dictionary<string, object> s_Data;
		static string s_Path;

		static Dictionary<string, object> Data
		{
			get
			{
				string p = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_Data != null && p == s_Path) return s_Data;
				s_Path = p;
				s_Data = new Dictionary<string, object>();
				if (File.Exists(p))
					foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(p)))
						s_Data[kv.Key] = kv.Value[0] == "i" ? int.Parse(kv.Value[1], CultureInfo.InvariantCulture)
							: kv.Value[0] == "f" ? float.Parse(kv.Value[1], CultureInfo.InvariantCulture) : (object)kv.Value[1];
				return s_Data;
			}
		}

		/// <summary>
		/// The file is rewritten on every change, while Unity keeps changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		public static void SetInt(string key, int value) { Data[key] = value; Save(); }
		public static void SetString(string key, string value) { Data[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
		public static void DeleteAll() { Data.Clear(); Save(); }
		public static void Save()
		{
			var o = new Dictionary<string, string[]>();
			foreach (var kv in Data)
				o[kv.Key] = kv.Value is int i ? new[] { "i", i.ToString(CultureInfo.InvariantCulture) }
					: kv.Value is float f ? new[] { "f", f.ToString("R", CultureInfo.InvariantCulture) } : new[] { "s", (string)kv.Value };
			File.WriteAllText(s_Path, JsonSerializer.Serialize(o));
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// The host's devices (EngineHost.PressKey, PressPointer, MovePointer, ReleasePointer): a key is down for one frame and up the
	// next; the pointer is mouse button 0 and, as a phone reports it, finger 0.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		internal static Vector3 s_Pointer;
		internal static bool s_PointerDown, s_PointerHeld, s_PointerUp;

		// After a frame: the keys pressed in it come up, a press is held, a release is over.
		internal static void EndFrame()
		{
			s_Up.Clear();
			s_Up.UnionWith(s_Down);
			s_Down.Clear();
			s_PointerDown = s_PointerUp = false;
		}

		internal static void Reset()
		{
			EndFrame();
			s_Up.Clear();
			s_PointerHeld = false;
		}

		public static int touchCount { get { return s_PointerHeld || s_PointerUp ? 1 : 0; } }
		public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
		public static Touch GetTouch(int index)
		{
			if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
			// A held pointer reports Moved even when it did not move, where Unity gives such a
			// touch the Stationary phase.
			return new Touch { position = s_Pointer, phase = s_PointerDown ? TouchPhase.Began : s_PointerUp ? TouchPhase.Ended : TouchPhase.Moved };
		}
		public static Vector3 mousePosition { get { return s_Pointer; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_PointerHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_PointerDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_PointerUp; }
		/// <summary>
		/// True only in the frame of the press, like GetKeyDown, while Unity's GetKey stays true
		/// for every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get { return 1500; } }
		public static int height { get { return 2668; } }
		public static float dpi { get { return 326f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}
}
