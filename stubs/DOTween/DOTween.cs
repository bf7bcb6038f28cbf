// Replaces DOTween: the DOTween and DOVirtual statics, the hidden updater and the fluent settings of tweens.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Only Default exists in this stub; DOTween's LogBehaviour also has Verbose and ErrorsOnly.
	/// </summary>
	public enum LogBehaviour { Default = 0 }

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		internal static bool safeMode = true;
		static DOTweenUpdater updater;

		/// <summary>
		/// recycleAllByDefault and logBehaviour are ignored here, and nothing is returned; DOTween
		/// uses both settings and returns an object for setting tween capacities.
		/// </summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			if (useSafeMode.HasValue) safeMode = useSafeMode.Value;
			EnsureUpdater();
		}

		static void EnsureUpdater()
		{
			if (updater != null) return;
			GameObject go = new GameObject("[DOTween]");
			updater = go.AddComponent<DOTweenUpdater>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}

		internal static T Add<T>(T t) where T : Tween
		{
			EnsureUpdater();
			tweens.Add(t);
			return t;
		}

		internal static TweenerCore<T1, T2, TPlugOptions> Make<T1, T2, TPlugOptions>(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2> startOf, Func<T2, T2, float, T1> lerp) where TPlugOptions : struct
		{
			TweenerCore<T1, T2, TPlugOptions> t = new TweenerCore<T1, T2, TPlugOptions>();
			t.target = target;
			t.getter = getter;
			t.setter = setter;
			t.endValue = endValue;
			t.duration = duration;
			t.startOf = startOf;
			t.lerp = lerp;
			return Add(t);
		}

		internal static void OnUpdaterDestroyed(DOTweenUpdater u)
		{
			if (!ReferenceEquals(u, updater)) return;
			tweens.Clear();
			updater = null;
		}

		// Runs one frame of every top-level tween of this update type; tweens of destroyed targets are killed.
		internal static void Run(UpdateType type)
		{
			int count = tweens.Count;
			for (int i = 0; i < count; i++)
			{
				Tween t = tweens[i];
				if (!t.active || t.parent != null || t.updateType != type) continue;
				UnityEngine.Object o = t.target as UnityEngine.Object;
				if (!ReferenceEquals(o, null) && o == null) { t.active = false; continue; }
				try { t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime); }
				catch (Exception e) { Debug.LogException(e); }
			}
			tweens.RemoveAll(t => !t.active || t.parent != null);
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make<float, float, FloatOptions>(null, getter, setter, endValue, duration, v => v, (a, b, t) => a + (b - a) * t);
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Make<int, int, NoOptions>(null, getter, setter, endValue, duration, v => v, (a, b, t) => (int)Math.Round(a + (b - a) * t));
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make<Vector2, Vector2, VectorOptions>(null, getter, setter, endValue, duration, v => v, (a, b, t) => a + (b - a) * t);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		/// <summary>
		/// Only tweens whose target is this exact reference are matched; DOTween's Kill also kills
		/// tweens whose id equals the argument.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || t.parent != null || t.target != targetOrId) continue;
				t.Kill(complete);
				n++;
			}
			return n;
		}

		public static int KillAll()
		{
			int n = 0;
			foreach (Tween t in tweens)
			{
				if (t.active && t.parent == null) n++;
				t.active = false;
			}
			return n;
		}

		public static bool IsTweening(object targetOrId)
		{
			foreach (Tween t in tweens)
				if (t.active && t.parent == null && !t.isComplete && t.target == targetOrId) return true;
			return false;
		}
	}

	public static class DOVirtual
	{
		// ignoreTimeScale (default true) keeps the call running while Time.timeScale is 0.
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Sequence s = DOTween.Sequence().AppendInterval(delay).SetUpdate(UpdateType.Normal, ignoreTimeScale);
			s.onStepComplete = callback;
			return s;
		}
	}

	// The hidden driver: created on first use and kept across scene loads.
	internal sealed class DOTweenUpdater : MonoBehaviour
	{
		void Update() { DOTween.Run(UpdateType.Normal); }

		void LateUpdate() { DOTween.Run(UpdateType.Late); }

		void OnDestroy() { DOTween.OnUpdaterDestroyed(this); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.customEase = null;
			t.overshoot = 1.70158f;
			t.period = 0f;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
		{
			t.SetEase(ease);
			t.overshoot = amplitude;
			t.period = period;
			return t;
		}

		// The curve is read over its own time span (0 to its last key).
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			Keyframe[] keys = animCurve.keys;
			float length = keys.Length > 0 ? keys[keys.Length - 1].time : 1f;
			t.ease = Ease.INTERNAL_Custom;
			t.customEase = (time, d, a, p) => animCurve.Evaluate(time / d * length);
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			return t.SetUpdate(UpdateType.Normal, isIndependentUpdate);
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			t.updateType = updateType;
			t.independent = isIndependentUpdate;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		// Tweens autoplay, so Play only hands the tween back.
		public static T Play<T>(this T t) where T : Tween
		{
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Add(s.duration, t);
			s.duration += t.FullDuration;
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.duration += interval;
			return s;
		}
	}
}
