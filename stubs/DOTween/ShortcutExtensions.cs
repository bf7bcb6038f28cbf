// Replaces DOTween: the shortcut extension methods (DOMove, DOFade, DOPath ...) that tween a receiver, which is their target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// WorldAxisAdd is missing here; DOTween's RotateMode has it as member 2, between FastBeyond360
	/// and LocalAxisAdd.
	/// </summary>
	public enum RotateMode { Fast = 0, FastBeyond360 = 1, LocalAxisAdd = 3 }

	public enum PathType { Linear = 0, CatmullRom = 1 }

	/// <summary>
	/// DOTween's PathMode also has TopDown2D and Sidescroller2D, which this stub lacks.
	/// </summary>
	public enum PathMode { Ignore = 0, Full3D = 1 }

	public enum SpiralMode { Expand = 0, ExpandThenContract = 1 }

	public static class ShortcutExtensions
	{
		static Vector3 V3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		static Vector2 V2(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
		static Color C(Color a, Color b, float t) { return Color.LerpUnclamped(a, b, t); }
		static float F(float a, float b, float t) { return a + (b - a) * t; }

		static TweenerCore<T, T, O> To<T, O>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) where O : struct
		{
			return DOTween.Make<T, T, O>(target, getter, setter, endValue, duration, v => v, lerp);
		}

		// One axis of a Vector3 property; the other axes keep the value the target has each frame.
		static TweenerCore<Vector3, Vector3, VectorOptions> Axis(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration, bool snapping)
		{
			Vector3 end = Vector3.zero;
			end[axis] = endValue;
			return To<Vector3, VectorOptions>(target, getter, setter, end, duration, (a, b, t) =>
			{
				Vector3 v = getter();
				v[axis] = a[axis] + (b[axis] - a[axis]) * t;
				if (snapping) v[axis] = Mathf.Round(v[axis]);
				return v;
			});
		}

		static TweenerCore<Color, Color, ColorOptions> Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return To<Color, ColorOptions>(target, getter, setter, new Color(0f, 0f, 0f, endValue), duration, (a, b, t) =>
			{
				Color c = getter();
				c.a = a.a + (b.a - a.a) * t;
				return c;
			});
		}

		// Fast takes the shortest way to the end angles, FastBeyond360 the full difference, LocalAxisAdd adds the end value in local axes.
		static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
		{
			TweenerCore<Quaternion, Vector3, QuaternionOptions> tw = DOTween.Make<Quaternion, Vector3, QuaternionOptions>(target, getter, setter, endValue, duration, q => q.eulerAngles, (a, b, t) =>
			{
				if (mode == RotateMode.LocalAxisAdd) return Quaternion.Euler(a) * Quaternion.Euler(b * t);
				Vector3 c = b - a;
				if (mode == RotateMode.Fast) c = new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));
				return Quaternion.Euler(a + c * t);
			});
			tw.plugOptions.rotateMode = mode;
			return tw;
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		/// <summary>
		/// No snapping argument is taken; DOTween's DOMove has one, false by default, that snaps
		/// the values to whole numbers.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return To<Vector3, VectorOptions>(target, () => target.position, x => target.position = x, endValue, duration, V3);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return To<Vector3, VectorOptions>(target, () => target.localPosition, x => target.localPosition = x, endValue, duration,
				(a, b, t) => snapping ? new Vector3(Mathf.Round(a.x + (b.x - a.x) * t), Mathf.Round(a.y + (b.y - a.y) * t), Mathf.Round(a.z + (b.z - a.z) * t)) : V3(a, b, t));
		}

		/// <summary>
		/// DOTween's DOLocalMoveX takes a snapping flag like DOLocalMoveY; this stub passes false
		/// and offers no way to set it.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return Axis(target, () => target.localPosition, x => target.localPosition = x, 0, endValue, duration, false);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, () => target.localPosition, x => target.localPosition = x, 1, endValue, duration, snapping);
		}

		/// <summary>
		/// As with DOLocalMoveX, DOTween takes a snapping flag here that this stub lacks and always
		/// treats as false.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration)
		{
			return Axis(target, () => target.localPosition, x => target.localPosition = x, 2, endValue, duration, false);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, () => target.rotation, x => target.rotation = x, endValue, duration, mode);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, mode);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return To<Vector3, VectorOptions>(target, () => target.localScale, x => target.localScale = x, endValue, duration, V3);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
		{
			return Axis(target, () => target.localScale, x => target.localScale = x, 0, endValue, duration, false);
		}

		// The path starts from the position the target has when the tween starts; gizmoColor only drew the path in the editor.
		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			Path p = new Path(pathType, path, resolution);
			TweenerCore<Vector3, Path, PathOptions> tw = DOTween.Make<Vector3, Path, PathOptions>(target, () => target.position, x => target.position = x, p, duration,
				v => { p.Start(v); return p; }, (a, b, t) => b.Point(t));
			tw.plugOptions.mode = pathMode;
			return tw;
		}

		// Circles the local position around axis: angle = frequency * seconds (radians), radius grows by speed per second
		// (then shrinks back in the second half with ExpandThenContract), and it moves along axis by depth per second.
		public static Tweener DOSpiral(this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1f, float frequency = 10f, float depth = 0f)
		{
			Vector3 n = (axis ?? Vector3.forward).normalized;
			Vector3 u = Vector3.Cross(n, Mathf.Abs(n.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
			Vector3 w = Vector3.Cross(n, u);
			return DOTween.Make<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, x => target.localPosition = x, Vector3.zero, duration, v => v, (a, b, t) =>
			{
				float s = t * duration;
				float r = speed * (mode == SpiralMode.ExpandThenContract && t > 0.5f ? duration - s : s);
				return a + (u * Mathf.Cos(frequency * s) + w * Mathf.Sin(frequency * s)) * r + n * (depth * s);
			}).SetEase(Ease.Linear);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return To<Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, V2);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
		{
			return To<Vector3, VectorOptions>(target, () => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration, V3);
		}

		/// <summary>
		/// DOTween's DOAnchorPosX takes a snapping flag, false by default, which this stub lacks.
		/// </summary>
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return To<Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0f), duration,
				(a, b, t) => new Vector2(a.x + (b.x - a.x) * t, target.anchoredPosition.y));
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
		{
			return To<Vector2, VectorOptions>(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, V2);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			return To<Color, ColorOptions>(target, () => target.color, x => target.color = x, endValue, duration, C);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
		{
			return Fade(target, () => target.color, x => target.color = x, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
		{
			return To<float, FloatOptions>(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration, F);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return To<Color, ColorOptions>(target, () => target.color, x => target.color = x, endValue, duration, C);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return Fade(target, () => target.color, x => target.color = x, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return To<float, FloatOptions>(target, () => target.alpha, x => target.alpha = x, endValue, duration, F);
		}

		public static TweenerCore<float, float, FloatOptions> DOIntensity(this Light target, float endValue, float duration)
		{
			return To<float, FloatOptions>(target, () => target.intensity, x => target.intensity = x, endValue, duration, F);
		}

		public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
		{
			return To<float, FloatOptions>(target, () => target.fieldOfView, x => target.fieldOfView = x, endValue, duration, F);
		}

		// Shakes the camera's local position through vibrato * duration random offsets that fade out and end at the start.
		public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness)
		{
			int count = Mathf.Max(2, (int)(vibrato * duration));
			Vector3[] offsets = new Vector3[count + 1];
			Vector3 origin = Vector3.zero;
			return DOTween.Make<Vector3, Vector3[], VectorOptions>(target, () => target.transform.localPosition, x => target.transform.localPosition = x, offsets, duration, v =>
			{
				origin = v;
				Vector3 dir = UnityEngine.Random.onUnitSphere;
				for (int i = 1; i < count; i++)
				{
					dir = Quaternion.Euler(UnityEngine.Random.Range(-randomness, randomness), UnityEngine.Random.Range(-randomness, randomness), UnityEngine.Random.Range(-randomness, randomness)) * -dir;
					offsets[i] = dir * (strength * (1f - (i - 1f) / count));
				}
				return offsets;
			}, (a, b, t) =>
			{
				float x = Mathf.Clamp01(t) * count;
				int i = Mathf.Min((int)x, count - 1);
				return origin + V3(a[i], a[i + 1], x - i);
			}).SetEase(Ease.Linear);
		}
	}
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	// Waypoints (the start position first) walked at constant speed; CatmullRom curves through them.
	public class Path
	{
		readonly PathType type;
		readonly Vector3[] given;
		readonly int resolution;
		Vector3[] wps;
		float[] lengths;

		internal Path(PathType type, Vector3[] waypoints, int resolution)
		{
			this.type = type;
			given = waypoints;
			this.resolution = type == PathType.Linear ? 1 : Mathf.Max(1, resolution);
		}

		internal void Start(Vector3 from)
		{
			wps = new Vector3[given.Length + 1];
			wps[0] = from;
			given.CopyTo(wps, 1);
			int samples = (wps.Length - 1) * resolution;
			lengths = new float[samples + 1];
			Vector3 prev = wps[0];
			for (int i = 1; i <= samples; i++)
			{
				Vector3 p = At((float)i / resolution);
				lengths[i] = lengths[i - 1] + (p - prev).magnitude;
				prev = p;
			}
		}

		// u runs from 0 (first waypoint) to the number of segments (last waypoint).
		Vector3 At(float u)
		{
			int last = wps.Length - 1;
			if (last == 0) return wps[0];
			int i = Mathf.Min((int)u, last - 1);
			float t = u - i;
			Vector3 p1 = wps[i], p2 = wps[i + 1];
			if (type == PathType.Linear) return p1 + (p2 - p1) * t;
			Vector3 p0 = wps[Mathf.Max(i - 1, 0)], p3 = wps[Mathf.Min(i + 2, last)];
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
		}

		internal Vector3 Point(float perc)
		{
			float total = lengths[lengths.Length - 1];
			if (total <= 0f) return wps[wps.Length - 1];
			float d = Mathf.Clamp01(perc) * total;
			int k = 1;
			while (k < lengths.Length - 1 && lengths[k] < d) k++;
			float seg = lengths[k] - lengths[k - 1];
			float f = seg > 0f ? (d - lengths[k - 1]) / seg : 0f;
			return At((k - 1 + f) / resolution);
		}
	}
}
