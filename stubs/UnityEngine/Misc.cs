// Stand-in for Unity's Application, Screen, SleepTimeout, Debug, LayerMask, PlayerPrefs and the inspector attributes: the members the game and the host use.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork,
	}

	public static class Application
	{
		static string _persistentDataPath;

		public static int targetFrameRate { get; set; } = 30;
		/// <summary>
		/// Stays ReachableViaLocalAreaNetwork unless the host sets it, whereas Unity reports the
		/// device's actual network state.
		/// </summary>
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// Set by Engine.SetPersistentDataPath; a folder under the temp folder until then. The folder is made when asked for.
		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null) _persistentDataPath = Path.Combine(Path.GetTempPath(), "Giant", "persistent");
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			internal set { _persistentDataPath = Path.GetFullPath(value); }
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), "Giant", "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }
	}

	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	// A portrait phone screen.
	public static class Screen
	{
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 1136;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, while Unity gives false in player builds that are not development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public struct LayerMask
	{
		static readonly Dictionary<int, string> _layers = new Dictionary<int, string>();

		static LayerMask() { Reset(); }

		// -1 for a name not defined.
		public static int NameToLayer(string layerName)
		{
			foreach (var kv in _layers) if (kv.Value == layerName) return kv.Key;
			return -1;
		}

		// Engine.DefineLayer: a layer of the project's settings.
		internal static void Define(int index, string name) { _layers[index] = name; }

		// Engine.Reset: Unity's built-in layers only.
		internal static void Reset()
		{
			_layers.Clear();
			_layers[0] = "Default";
			_layers[1] = "TransparentFX";
			_layers[2] = "Ignore Raycast";
			_layers[4] = "Water";
			_layers[5] = "UI";
		}
	}

	// Integers kept under string keys; Save writes them to a file in Application.persistentDataPath.
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return _ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { _ints[key] = value; }

		// One "key<TAB>value" a line.
		public static void Save()
		{
			var lines = new List<string>();
			foreach (var kv in _ints) lines.Add(kv.Key + "\t" + kv.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// The values go to a plain text file in persistentDataPath, not to the platform's
			// preference store where Unity keeps them.
			File.WriteAllLines(Path.Combine(Application.persistentDataPath, FileName), lines);
		}

		// Engine.SetPersistentDataPath: the values saved in the new folder replace those in memory.
		internal static void Load()
		{
			_ints.Clear();
			string path = Path.Combine(Application.persistentDataPath, FileName);
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.LastIndexOf('\t');
				int value;
				if (tab > 0 && int.TryParse(line.Substring(tab + 1), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
				{
					_ints[line.Substring(0, tab)] = value;
				}
			}
		}

		// Engine.Reset: nothing kept in memory.
		internal static void Clear() { _ints.Clear(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public readonly float height;

		public SpaceAttribute(float height) { this.height = height; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
