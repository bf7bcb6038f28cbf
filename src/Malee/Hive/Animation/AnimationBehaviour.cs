using UnityEngine;

namespace Malee.Hive.Animation
{
	/// <summary>
	/// A state behaviour that knows its owner; context, animator and behaviours are set by the
	/// owning AnimationBehaviours before Initialize runs.
	/// </summary>
	public abstract class AnimationBehaviour<T> : StateMachineBehaviour where T : AnimationBehaviours<T>
	{
		protected T context;
		protected Animator animator;
		protected AnimationBehaviours<T> behaviours;

		internal void Bind(T context, Animator animator, AnimationBehaviours<T> behaviours)
		{
			this.context = context;
			this.animator = animator;
			this.behaviours = behaviours;
		}

		public virtual void Initialize()
		{
		}
	}
}
