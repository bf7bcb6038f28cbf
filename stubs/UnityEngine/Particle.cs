// Stand-in for UnityEngine.ParticleSystem: play state, settings and particle counts/lifetimes are kept; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float startSize, startLifetime, remainingLifetime;
		}

		public struct EmitParams
		{
			// Unset values fall back to the system's own settings.
			internal Vector3? Position;
			internal float? Size;
			public Vector3 position { get { return Position ?? Vector3.zero; } set { Position = value; } }
			public float startSize { get { return Size ?? 0f; } set { Size = value; } }
		}

		public float emissionRate = 10f, startDelay, startSpeed = 5f, startLifetime = 5f, startSize = 1f, duration = 5f, playbackSpeed = 1f;
		public bool loop = true;
		public int maxParticles = 1000;

		List<Particle> particles = new List<Particle>();
		List<float> deaths = new List<float>();
		bool playing, paused;
		float playStart, lastSim, emitAccum;

		public bool isStopped { get { Simulate(); return !playing && !paused && particles.Count == 0; } }
		public int particleCount { get { Simulate(); return particles.Count; } }

		List<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>(true)) : new List<ParticleSystem> { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.Simulate();
				if (!p.playing) { p.playStart = Time.time; p.lastSim = Time.time; p.emitAccum = 0; }
				p.playing = true; p.paused = false;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.Simulate(); p.playing = false; p.paused = false; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.particles.Clear(); p.deaths.Clear(); } }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren)) if (!p.isStopped) return true;
			return false;
		}

		public void Emit(int count) { Simulate(); Add(count, new EmitParams(), Time.time); }
		public void Emit(EmitParams emitParams, int count) { Simulate(); Add(count, emitParams, Time.time); }

		public int GetParticles(Particle[] dest)
		{
			Simulate();
			int n = Math.Min(dest.Length, particles.Count);
			for (int i = 0; i < n; i++)
			{
				// Particles never move in this stub, so each position read back is where the
				// particle was born. In Unity, particles travel by their velocity as they age, so
				// positions read from it differ.
				Particle p = particles[i];
				p.remainingLifetime = deaths[i] - Time.time;
				dest[i] = p;
			}
			return n;
		}

		void Add(int count, EmitParams e, float birth)
		{
			Vector3 dir = transform.rotation * Vector3.forward;
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
			{
				particles.Add(new Particle
				{
					position = e.Position ?? transform.position, velocity = dir * startSpeed,
					startSize = e.Size ?? startSize, startLifetime = startLifetime, remainingLifetime = startLifetime
				});
				deaths.Add(birth + startLifetime);
			}
		}

		// Lazily advances the system to Time.time: continuous emission while playing, expiry of dead particles.
		void Simulate()
		{
			float now = Time.time;
			if (playing && !paused)
			{
				float begin = playStart + startDelay, end = loop ? now : Mathf.Min(now, begin + duration);
				float from = Mathf.Max(lastSim, begin);
				if (end > from)
				{
					float rate = emissionRate * playbackSpeed;
					emitAccum += (end - from) * rate;
					int n = (int)emitAccum;
					emitAccum -= n;
					// Births are spread over the elapsed span, the last one emitAccum/rate before its end.
					for (int k = 0; k < n; k++) Add(1, new EmitParams(), end - (emitAccum + n - 1 - k) / rate);
				}
				if (!loop && now >= begin + duration) playing = false;
			}
			if (!paused)
				for (int i = particles.Count - 1; i >= 0; i--)
					if (deaths[i] <= now) { particles.RemoveAt(i); deaths.RemoveAt(i); }
			lastSim = now;
		}
	}

	public class ParticleSystemRenderer : Renderer { }
}
