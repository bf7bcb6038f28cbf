/*
 * Hooks a StateMachine calls: Initialize once, then Exit and Enter per Set.
 */
namespace Calvano.AI
{
	public abstract class State<T>
	{
		public virtual void Initialize(StateMachine<T> machine)
		{
		}

		public virtual void Enter()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void Exit()
		{
		}
	}
}
