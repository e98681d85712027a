/*
 * Converts strings to numbers or booleans and falls back to a default supplied by the caller when
 * the text is null, empty or fails TryParse. Each optional warning goes through
 * DebugHelper.Warning, so it appears only in builds with DEBUG defined running as a debug player.
 * Safety just replaces null with a default string.
 */
using TELSALIA.Utility;

namespace TELSALIA.Utility
{
	public class StringHelper
	{
		public static string Safety(string value, string defaultValue = "")
		{
			return value == null ? defaultValue : value;
		}

		public static int IntValue(string value, int defaultValue, bool useWarning=false)
		{
			// Empty input returns before parsing; whitespace such as " " still reaches TryParse,
			// fails there and also yields the default.
			if (string.IsNullOrEmpty(value)) { if (useWarning) DebugHelper.Warning("Input string is empty in IntValue()"); return defaultValue; }
			int num = defaultValue;
			bool b = int.TryParse(value, out num);
			// TryParse writes 0 into num when it fails, so the default has to be put back here;
			// out-of-range text such as "99999999999" fails in the same way.
			if (!b) { if (useWarning) DebugHelper.Warning("Input string can not parse : '" + value + "' in IntValue(). Returned default value : " + defaultValue); num = defaultValue; }
			return num;
		}

		public static long LongValue(string value, long defaultValue, bool useWarning=false)
		{
			if (string.IsNullOrEmpty(value)) { if (useWarning) DebugHelper.Warning("Input string is empty in LongValue()"); return defaultValue; }
			long num = defaultValue;
			bool b = long.TryParse(value, out num);
			if (!b) { if (useWarning) DebugHelper.Warning("Input string can not parse : '" + value + "' in LongValue(). Returned default value : " + defaultValue); num = defaultValue; }
			return num;
		}

		public static ulong UlongValue(string value, ulong defaultValue, bool useWarning=false)
		{
			if (string.IsNullOrEmpty(value)) { if (useWarning) DebugHelper.Warning("Input string is empty in UlongValue()"); return defaultValue; }
			ulong num = defaultValue;
			bool b = ulong.TryParse(value, out num);
			// Unsigned parsing rejects "-1", which returns the default.
			if (!b) { if (useWarning) DebugHelper.Warning("Input string can not parse : '" + value + "' in UlongValue(). Returned default value : " + defaultValue); num = defaultValue; }
			return num;
		}

		public static float FloatValue(string value, float defaultValue, bool useWarning=false)
		{
			if (string.IsNullOrEmpty(value)) { if (useWarning) DebugHelper.Warning("Input string is empty in FloatValue()"); return defaultValue; }
			float num = defaultValue;
			// Without a format provider, float and double parsing follow the current culture, so
			// whether a comma or a point is read as the decimal separator depends on the device's
			// settings.
			bool b = float.TryParse(value, out num);
			if (!b) { if (useWarning) DebugHelper.Warning("Input string can not parse : '" + value + "' in FloatValue(). Returned default value : " + defaultValue); num = defaultValue; }
			return num;
		}

		public static double DoubleValue(string value, double defaultValue, bool useWarning=false)
		{
			if (string.IsNullOrEmpty(value)) { if (useWarning) DebugHelper.Warning("Input string is empty in DoubleValue()"); return defaultValue; }
			double num = defaultValue;
			bool b = double.TryParse(value, out num);
			if (!b) { if (useWarning) DebugHelper.Warning("Input string can not parse : '" + value + "' in DoubleValue(). Returned default value : " + defaultValue); num = defaultValue; }
			return num;
		}

		public static bool BooleanValue(string value, bool defaultValue, bool useWarning=false)
		{
			if (string.IsNullOrEmpty(value)) { if (useWarning) DebugHelper.Warning("Input string is empty in BooleanValue()"); return defaultValue; }
			bool b = defaultValue;
			// bool.TryParse accepts only "true" or "false", ignoring case and surrounding
			// whitespace, so "1" or "yes" yields the default.
			bool c = bool.TryParse(value, out b);
			if (!c) { if (useWarning) DebugHelper.Warning("Input string can not parse : '" + value + "' in BooleanValue(). Returned default value : " + defaultValue); b = defaultValue; }
			return b;
		}
	}
}
