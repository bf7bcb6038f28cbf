using System;
using System.Collections.Generic;

namespace Calvano.AI
{
	/// <summary>
	/// A finite state machine over a context. Each state type is created and initialised once;
	/// Set may be called again from inside a state's Enter or Exit.
	/// </summary>
	public class StateMachine<T>
	{
		private T _context;
		private State<T> _current;
		private Dictionary<Type, State<T>> _states = new Dictionary<Type, State<T>>();

		public StateMachine(T context)
		{
			_context = context;
		}

		public T context { get { return _context; } }

		public void Set<TState>() where TState : State<T>, new()
		{
			if (_current != null)
				_current.Exit();

			State<T> state;
			if (!_states.TryGetValue(typeof(TState), out state)) {
				state = new TState();
				state.Initialize(this);
				_states[typeof(TState)] = state;
			}

			// Assigned before Enter, so a Set made inside Enter is the one that stays.
			_current = state;
			state.Enter();
		}

		public void Update()
		{
			if (_current != null)
				_current.Update();
		}
	}
}
