/*
 * Sends messages to the Unity console as logs, warnings or errors, with the name of a given Unity
 * object in brackets in front. Every method carries Conditional("DEBUG"), so its calls are dropped
 * from builds without that symbol, and the methods that print also check Debug.isDebugBuild at run
 * time. The single-argument overloads forward to the two-argument ones with a null object.
 */
using System;
using UnityEngine;
using System.Diagnostics;

namespace TELSALIA.Utility
{
	public class DebugHelper
	{
		public static bool IsDebugBuild
		{
			get { return UnityEngine.Debug.isDebugBuild; }
		}
		
		/// <summary>
		/// Because of Conditional, the argument expressions at call sites are not evaluated either
		/// when DEBUG is undefined.
		/// </summary>
		[Conditional("DEBUG")]
		public static void Log(string message, UnityEngine.Object o)
		{
			if (!IsDebugBuild) return;
			// Nothing is printed when both the message and the object are missing; with an object
			// and an empty message, only the "[name] " prefix is printed.
			if (string.IsNullOrEmpty(message) && o == null) { return; }
			if (o != null) { 
				UnityEngine.Debug.Log("[" + o.name + "] " + message);
			} else {
				UnityEngine.Debug.Log(message);
			}
		}
		
		[Conditional("DEBUG")]
		public static void Log(Func<string> cb)
		{
			if (!IsDebugBuild) return;
			string message = cb();
		}

		[Conditional("DEBUG")]
		public static void LogWithColor(string message, string color)
		{
			if (string.IsNullOrEmpty(message)) { return; }
		}
		
		[Conditional("DEBUG")]
		public static void Log(string message)
		{
			Log(message, null);
		}
		
		[Conditional("DEBUG")]
		public static void Log(object o)
		{
			Log(o.ToString());
		}
		
		[Conditional("DEBUG")]
		public static void Error(string message, UnityEngine.Object o)
		{
			if (!IsDebugBuild) return;
			if (string.IsNullOrEmpty(message) && o == null) return;
			if (o != null) { 
				UnityEngine.Debug.LogError("[" + o.name + "] " + message);
			} else {
				UnityEngine.Debug.LogError(message);
			}
		}
		
		[Conditional("DEBUG")]
		public static void Error(Func<string> cb)
		{
			if (!IsDebugBuild) return;
			string message = cb();
		}
		
		[Conditional("DEBUG")]
		public static void Error(string message)
		{
			Error(message, null);
		}

		[Conditional("DEBUG")]
		public static void Error(object o)
		{
			Error(o.ToString());
		}

		[Conditional("DEBUG")]
		public static void Warning(string message, UnityEngine.Object o)
		{
			if (!IsDebugBuild) return;
			if (string.IsNullOrEmpty(message) && o == null) return;
			if (o != null) { 
				UnityEngine.Debug.LogWarning("[" + o.name + "] " + message);
			} else {
				UnityEngine.Debug.LogWarning(message);
			}
		}

		[Conditional("DEBUG")]
		public static void Warning(Func<string> cb)
		{
			if (!IsDebugBuild) return;
			string message = cb();
		}
		
		[Conditional("DEBUG")]
		public static void Warning(string message)
		{
			Warning(message, null);
		}

		[Conditional("DEBUG")]
		public static void Warning(object o)
		{
			Warning(o.ToString());
		}
	}
}
