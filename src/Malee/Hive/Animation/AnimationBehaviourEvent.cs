using UnityEngine.Events;

namespace Malee.Hive.Animation
{
	/// <summary>
	/// A per-action callback slot: AddListener replaces the listener (null or RemoveAllListeners
	/// clears it) and Invoke calls it without clearing, so it may fire several times within one action.
	/// </summary>
	public class AnimationBehaviourEvent
	{
		private UnityAction _listener;

		public void AddListener(UnityAction listener)
		{
			_listener = listener;
		}

		public void RemoveAllListeners()
		{
			_listener = null;
		}

		public void Invoke()
		{
			if (_listener != null)
				_listener();
		}
	}

	public class AnimationBehaviourEvent<T0>
	{
		private UnityAction<T0> _listener;

		public void AddListener(UnityAction<T0> listener)
		{
			_listener = listener;
		}

		public void RemoveAllListeners()
		{
			_listener = null;
		}

		public void Invoke(T0 arg0)
		{
			if (_listener != null)
				_listener(arg0);
		}
	}

	public class AnimationBehaviourEvent<T0, T1>
	{
		private UnityAction<T0, T1> _listener;

		public void AddListener(UnityAction<T0, T1> listener)
		{
			_listener = listener;
		}

		public void RemoveAllListeners()
		{
			_listener = null;
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			if (_listener != null)
				_listener(arg0, arg1);
		}
	}
}
