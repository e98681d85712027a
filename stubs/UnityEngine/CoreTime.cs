// Stand-in for Unity's Time, Input, Touch, TouchPhase and the coroutine yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float _deltaTime;
		internal static float _unscaledDeltaTime;
		internal static float _timeSinceLevelLoad;
		internal static float _timeScale = 1f;

		public static float deltaTime { get { return _deltaTime; } }

		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }

		/// <summary>
		/// Unlike Unity's settable fixed step, which defaults to 0.02 seconds, the step here is
		/// read-only and follows the frame rate, for example 1/30 second at the default 30.
		/// </summary>
		public static float fixedDeltaTime { get { return 1f / Engine.Fps; } }

		public static float timeSinceLevelLoad { get { return _timeSinceLevelLoad; } }

		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public TouchPhase phase { get; set; }

		public Vector2 position { get; set; }
	}

	public static class Input
	{
		internal static Touch[] _touches = new Touch[0];

		public static int touchCount { get { return _touches.Length; } }

		public static Touch GetTouch(int index) { return _touches[index]; }

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

		public static bool multiTouchEnabled { get; set; } = true;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal int _readyFrame;
		internal bool _done;

		internal Coroutine() { }
	}
}
