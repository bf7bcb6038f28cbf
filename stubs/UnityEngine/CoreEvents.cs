// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with run-time listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Only run-time listeners are kept in this stub; Unity also invokes the persistent
		/// listeners set in the Inspector.
		/// </summary>
		[NonSerialized] internal readonly List<Delegate> _calls = new List<Delegate>();
		internal void Add(Delegate d) { _calls.Add(d); }
		internal void Remove(Delegate d) { _calls.RemoveAll(x => x.Equals(d)); }
		// Listeners are called from a copy, so they may add or remove listeners.
		internal Delegate[] Calls { get { return _calls.ToArray(); } }
		public void RemoveAllListeners() { _calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (Delegate d in Calls) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls) ((UnityAction<T0>)d)(arg0); }
	}
}
