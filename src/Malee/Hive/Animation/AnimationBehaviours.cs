using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Malee.Hive.Animation
{
	/// <summary>
	/// Sits beside an Animator: hands each AnimationBehaviour its context and routes the clips'
	/// AnimationEvents (OnAnimationEvent with the event name) to the subscribed handlers.
	/// </summary>
	public abstract class AnimationBehaviours<T> : MonoBehaviour where T : AnimationBehaviours<T>
	{
		private Animator _animator;
		private Dictionary<string, UnityAction> _events = new Dictionary<string, UnityAction>();

		public Animator animator
		{
			get
			{
				if (!_animator)
					_animator = GetComponent<Animator>();
				return _animator;
			}
		}

		protected virtual void OnEnable()
		{
			// Unity recreates the behaviours when the animator is re-initialised, so bind them again.
			GetBehaviours<AnimationBehaviour<T>>();
		}

		public TB GetBehaviour<TB>() where TB : StateMachineBehaviour
		{
			TB behaviour = animator.GetBehaviour<TB>();
			Bind(behaviour as AnimationBehaviour<T>);
			return behaviour;
		}

		public TB[] GetBehaviours<TB>() where TB : StateMachineBehaviour
		{
			TB[] behaviours = animator.GetBehaviours<TB>();
			for (int i = 0; i < behaviours.Length; i++)
				Bind(behaviours[i] as AnimationBehaviour<T>);
			return behaviours;
		}

		public void InitializeBehaviours()
		{
			// Cleared first, so initialising again does not subscribe every handler twice.
			_events.Clear();
			foreach (AnimationBehaviour<T> behaviour in GetBehaviours<AnimationBehaviour<T>>())
				behaviour.Initialize();
		}

		public void SubscribeEvent(string eventName, UnityAction handler)
		{
			UnityAction current;
			_events.TryGetValue(eventName, out current);
			_events[eventName] = current + handler;
		}

		public void OnAnimationEvent(string eventName)
		{
			UnityAction handler;
			if (_events.TryGetValue(eventName, out handler) && handler != null)
				handler();
		}

		private void Bind(AnimationBehaviour<T> behaviour)
		{
			if (behaviour != null)
				behaviour.Bind((T)this, animator, this);
		}
	}
}
