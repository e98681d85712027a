// Stands in for Unity's UnityEngine.Events (UnityEvent, UnityAction): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		public int GetPersistentEventCount()
		{
			// Always 0 here, since listeners set in the Inspector are not kept; Unity counts them.
			return 0;
		}

		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> _calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			_calls.Add(call);
		}

		public override void RemoveAllListeners()
		{
			_calls.Clear();
		}

		public void Invoke()
		{
			foreach (var call in _calls.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			_calls.Add(call);
		}

		public override void RemoveAllListeners()
		{
			_calls.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (var call in _calls.ToArray()) call(arg0);
		}
	}
}
