// Replaces DOTween (DG.Tweening.Core.Easing): the Ease enum with DOTween's member numbers and the easing equations.
using UnityEngine;

namespace DG.Tweening
{
	// Numbers are fixed: Ease values are stored in serialized data.
	public enum Ease
	{
		Unset = 0, Linear = 1, InSine = 2, OutSine = 3, InOutSine = 4, InQuad = 5, OutQuad = 6, InOutQuad = 7,
		InCubic = 8, OutCubic = 9, InOutCubic = 10, InQuart = 11, OutQuart = 12, InOutQuart = 13,
		InQuint = 14, OutQuint = 15, InOutQuint = 16, InExpo = 17, OutExpo = 18, InOutExpo = 19,
		InCirc = 20, OutCirc = 21, InOutCirc = 22, InElastic = 23, OutElastic = 24, InOutElastic = 25,
		InBack = 26, OutBack = 27, InOutBack = 28, InBounce = 29, OutBounce = 30, InOutBounce = 31,
		Flash = 32, InFlash = 33, OutFlash = 34, InOutFlash = 35, INTERNAL_Zero = 36, INTERNAL_Custom = 37
	}

	public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
}

namespace DG.Tweening.Core.Easing
{
	public static class EaseManager
	{
		const float HalfPi = Mathf.PI * 0.5f;
		const float TwoPi = Mathf.PI * 2f;

		public static EaseFunction ToEaseFunction(Ease ease)
		{
			return (t, d, a, p) => Evaluate(ease, null, t, d, a, p);
		}

		// Penner's equations; time and duration in seconds, the result is 0 at the start and 1 at the end.
		public static float Evaluate(Ease ease, EaseFunction customEase, float t, float d, float s, float p)
		{
			switch (ease)
			{
				case Ease.Linear: return t / d;
				case Ease.InSine: return -Mathf.Cos(t / d * HalfPi) + 1f;
				case Ease.OutSine: return Mathf.Sin(t / d * HalfPi);
				case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t / d) - 1f);
				case Ease.InQuad: t /= d; return t * t;
				case Ease.InOutQuad: t /= d * 0.5f; if (t < 1f) return 0.5f * t * t; t--; return -0.5f * (t * (t - 2f) - 1f);
				case Ease.InCubic: t /= d; return t * t * t;
				case Ease.OutCubic: t = t / d - 1f; return t * t * t + 1f;
				case Ease.InOutCubic: t /= d * 0.5f; if (t < 1f) return 0.5f * t * t * t; t -= 2f; return 0.5f * (t * t * t + 2f);
				case Ease.InQuart: t /= d; return t * t * t * t;
				case Ease.OutQuart: t = t / d - 1f; return -(t * t * t * t - 1f);
				case Ease.InOutQuart: t /= d * 0.5f; if (t < 1f) return 0.5f * t * t * t * t; t -= 2f; return -0.5f * (t * t * t * t - 2f);
				case Ease.InQuint: t /= d; return t * t * t * t * t;
				case Ease.OutQuint: t = t / d - 1f; return t * t * t * t * t + 1f;
				case Ease.InOutQuint: t /= d * 0.5f; if (t < 1f) return 0.5f * t * t * t * t * t; t -= 2f; return 0.5f * (t * t * t * t * t + 2f);
				case Ease.InExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t / d - 1f));
				case Ease.OutExpo: return t == d ? 1f : -Mathf.Pow(2f, -10f * t / d) + 1f;
				case Ease.InOutExpo:
					if (t == 0f) return 0f;
					if (t == d) return 1f;
					t /= d * 0.5f;
					if (t < 1f) return 0.5f * Mathf.Pow(2f, 10f * (t - 1f));
					return 0.5f * (-Mathf.Pow(2f, -10f * (t - 1f)) + 2f);
				case Ease.InCirc: t /= d; return -(Mathf.Sqrt(1f - t * t) - 1f);
				case Ease.OutCirc: t = t / d - 1f; return Mathf.Sqrt(1f - t * t);
				case Ease.InOutCirc: t /= d * 0.5f; if (t < 1f) return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f); t -= 2f; return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
				case Ease.InElastic:
				case Ease.OutElastic:
				case Ease.InOutElastic:
					return Elastic(ease, t, d, s, p);
				case Ease.InBack: t /= d; return t * t * ((s + 1f) * t - s);
				case Ease.OutBack: t = t / d - 1f; return t * t * ((s + 1f) * t + s) + 1f;
				case Ease.InOutBack:
					s *= 1.525f;
					t /= d * 0.5f;
					if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
					t -= 2f;
					return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
				case Ease.InBounce: return 1f - OutBounce(d - t, d);
				case Ease.OutBounce: return OutBounce(t, d);
				case Ease.InOutBounce: return t < d * 0.5f ? (1f - OutBounce(d - t * 2f, d)) * 0.5f : OutBounce(t * 2f - d, d) * 0.5f + 0.5f;
				case Ease.Flash:
				case Ease.InFlash:
				case Ease.OutFlash:
				case Ease.InOutFlash:
					// Only the flash count is passed on, so period is ignored; DOTween's flash
					// eases read period (from -1 to 1) to weaken or strengthen the flashes over
					// time, while here every flash reaches full 0 and 1.
					return Flash(ease, t, d, s);
				case Ease.INTERNAL_Zero: return 1f;
				case Ease.INTERNAL_Custom: return customEase(t, d, s, p);
				default: t /= d; return -t * (t - 2f); // OutQuad, also for Unset
			}
		}

		static float Elastic(Ease ease, float t, float d, float a, float p)
		{
			if (t == 0f) return 0f;
			bool inOut = ease == Ease.InOutElastic;
			t /= inOut ? d * 0.5f : d;
			if (t == (inOut ? 2f : 1f)) return 1f;
			if (p == 0f) p = d * (inOut ? 0.45f : 0.3f);
			float s;
			if (a < 1f) { a = 1f; s = p / 4f; }
			else s = p / TwoPi * Mathf.Asin(1f / a);
			if (ease == Ease.OutElastic) return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * TwoPi / p) + 1f;
			if (ease == Ease.InElastic || t < 1f) { t -= 1f; return -(a * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t * d - s) * TwoPi / p)) * (inOut ? 0.5f : 1f); }
			t -= 1f;
			return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * TwoPi / p) * 0.5f + 1f;
		}

		static float OutBounce(float t, float d)
		{
			t /= d;
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		// Flashes: the value goes back and forth between 0 and 1 'steps' times (odd counts end at 1, even at 0).
		static float Flash(Ease ease, float t, float d, float steps)
		{
			int n = Mathf.Max(1, Mathf.RoundToInt(steps));
			float x = Mathf.Clamp01(t / d) * n;
			int i = Mathf.Min(Mathf.FloorToInt(x), n - 1);
			float f = x - i;
			if (ease == Ease.InFlash) f = f * f;
			else if (ease == Ease.OutFlash) f = 1f - (1f - f) * (1f - f);
			else if (ease == Ease.InOutFlash) f = f * f * (3f - 2f * f);
			return i % 2 == 0 ? f : 1f - f;
		}
	}
}
