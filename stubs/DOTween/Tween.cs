// Replaces DOTween: Tween, Tweener, TweenerCore and Sequence, played by the updater in DOTween.cs.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// DOTween's LoopType also has Incremental, which this stub lacks.
	/// </summary>
	public enum LoopType { Restart = 0, Yoyo = 1 }

	/// <summary>
	/// DOTween's UpdateType also has Fixed and Manual, while this stub has only Normal and Late.
	/// </summary>
	public enum UpdateType { Normal = 0, Late = 1 }

	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, consumed, position;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal EaseFunction customEase;
		internal float overshoot = 1.70158f, period;
		internal bool active = true, started, isComplete, independent;
		internal UpdateType updateType;
		internal Sequence parent;
		internal TweenCallback onUpdate, onStepComplete, onComplete;

		internal virtual void Startup() { }

		// Renders the tween at 'pos' seconds into loop number 'loop'.
		internal abstract void Goto(int loop, float pos);

		internal float FullDuration { get { return delay + (loops == -1 ? duration : duration * loops); } }

		// Moves the tween forward by dt seconds (the delay first), firing its callbacks.
		internal void Step(float dt)
		{
			if (!active || isComplete) return;
			consumed += dt;
			if (consumed < delay) return;
			dt = Math.Min(dt, consumed - delay);
			if (!started) { started = true; Startup(); if (!active) return; }
			position += dt;
			while (position >= duration)
			{
				completedLoops++;
				if (loops != -1 && completedLoops >= loops)
				{
					position = duration;
					Goto(completedLoops - 1, duration);
					if (!active) return;
					isComplete = true;
					active = false;
					if (onUpdate != null) onUpdate();
					if (onStepComplete != null) onStepComplete();
					if (onComplete != null) onComplete();
					return;
				}
				position -= duration;
				Goto(completedLoops - 1, duration);
				if (!active) return;
				if (onStepComplete != null) onStepComplete();
				if (!active || duration <= 0f) break;
			}
			if (!active) return;
			Goto(completedLoops, position);
			if (active && onUpdate != null) onUpdate();
		}

		internal void Complete()
		{
			if (!active || isComplete || loops == -1) return;
			if (!started) { started = true; Startup(); }
			completedLoops = loops;
			position = duration;
			Goto(loops - 1, duration);
			isComplete = true;
			if (onComplete != null) onComplete();
		}

		public void Kill(bool complete = false)
		{
			if (complete) Complete();
			active = false;
		}

		public float ElapsedPercentage(bool includeLoops = true)
		{
			if (duration <= 0f || isComplete) return 1f;
			if (!includeLoops || loops == -1) return position / duration;
			return (completedLoops * duration + position) / (loops * duration);
		}
	}

	public abstract class Tweener : Tween
	{
		internal abstract void Begin();
		internal abstract void Apply(float value);

		internal override void Startup()
		{
			if (!DOTween.safeMode) { Begin(); return; }
			try { Begin(); }
			catch (Exception e) { Missing(e); }
		}

		internal override void Goto(int loop, float pos)
		{
			float time = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - pos : pos;
			float value = duration > 0f ? EaseManager.Evaluate(ease, customEase, time, duration, overshoot, period) : 1f;
			if (!DOTween.safeMode) { Apply(value); return; }
			try { Apply(value); }
			catch (Exception e) { Missing(e); }
		}

		// Safe mode: a tween whose target is gone is killed instead of breaking the update.
		void Missing(Exception e)
		{
			Debug.LogWarning("DOTween: tween killed, its target is missing (" + e.Message + ")");
			active = false;
		}

		// Sets a new end value (and duration) and rewinds the tween without pausing it.
		public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);
	}

	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

		internal Sequence() { ease = Ease.Linear; }

		internal void Add(float at, Tween t)
		{
			t.parent = this;
			items.Add(new KeyValuePair<float, Tween>(at, t));
		}

		// Nested tweens are fed the time that has reached them; their start values are taken when they begin.
		internal override void Goto(int loop, float pos)
		{
			foreach (KeyValuePair<float, Tween> item in items)
			{
				float want = Math.Min(pos - item.Key, item.Value.FullDuration);
				if (want > item.Value.consumed) item.Value.Step(want - item.Value.consumed);
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	// T1: the value the target holds; T2: the value tweened (start and end); TPlugOptions: the shortcut's options.
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		internal T2 startValue, endValue;
		internal TPlugOptions plugOptions;
		internal DOGetter<T1> getter;
		internal DOSetter<T1> setter;
		internal Func<T1, T2> startOf;
		internal Func<T2, T2, float, T1> lerp;

		internal override void Begin() { startValue = startOf(getter()); }

		internal override void Apply(float value) { setter(lerp(startValue, endValue, value)); }

		/// <summary>
		/// DOTween ignores ChangeEndValue on a tween inside a Sequence, but this stub has no such
		/// check and applies it whatever the parent is.
		/// </summary>
		public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
		{
			endValue = (T2)newEndValue;
			if (newDuration > 0f) duration = newDuration;
			if (snapStartValue && started) startValue = startOf(getter());
			position = 0f;
			completedLoops = 0;
			isComplete = false;
			return this;
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	/// <summary>
	/// These structs are empty or keep one field here, while DOTween's carry more settings, such as
	/// snapping in FloatOptions and VectorOptions and alphaOnly in ColorOptions.
	/// </summary>
	public struct FloatOptions { }
	public struct NoOptions { }
	public struct ColorOptions { }
	public struct VectorOptions { }
	public struct QuaternionOptions { public RotateMode rotateMode; }
	public struct PathOptions { public PathMode mode; }
}
