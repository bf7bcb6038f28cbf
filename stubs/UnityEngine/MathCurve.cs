// Stand-in for UnityEngine Keyframe, AnimationCurve and WrapMode: Hermite evaluation over the key tangents, as Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	[Serializable]
	public struct Keyframe
	{
		[SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
		[SerializeField] int m_TangentMode;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; m_TangentMode = 0;
		}
		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
		public int tangentMode { get { return m_TangentMode; } set { m_TangentMode = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();
		[SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever, m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys {
			get { return m_Curve.ToArray(); }
			set { m_Curve = new List<Keyframe>(value ?? new Keyframe[0]); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
		public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

		public float Evaluate(float t)
		{
			int n = m_Curve.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Curve[0].value;
			float start = m_Curve[0].time, end = m_Curve[n - 1].time, len = end - start;
			WrapMode mode = t < start ? m_PreInfinity : t > end ? m_PostInfinity : WrapMode.Clamp;
			if (len > 0f) {
				if (mode == WrapMode.Loop) t = start + Mathf.Repeat(t - start, len);
				else if (mode == WrapMode.PingPong) t = start + Mathf.PingPong(t - start, len);
			}
			if (t <= start) return m_Curve[0].value;
			if (t >= end) return m_Curve[n - 1].value;
			int k = 1;
			while (m_Curve[k].time < t) k++;
			Keyframe a = m_Curve[k - 1], b = m_Curve[k];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}

		/// <summary>
		/// When the start and end times are equal, this builds two keys with zero tangents, while
		/// Unity returns a curve with only the start key; Evaluate here then gives valueEnd for any
		/// time after that point instead of valueStart.
		/// </summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tan = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tan), new Keyframe(timeEnd, valueEnd, tan, 0f));
		}
	}
}
