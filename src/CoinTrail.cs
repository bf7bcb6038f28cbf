/*
 * Sends coin particles from an origin to a target and plays coin sounds. Play stores the settings,
 * aims the trail and starts two coroutines, and Update emits particles at a curve-driven rate
 * until settings.duration has passed. After one particle lifetime the fountain bursts at the
 * target, a second sound run starts and the completion callback fires.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;

public class CoinTrail : MonoBehaviour
{
	/// <summary>
	/// Holds per-play tuning; the constructors fill lifetime, duration and emissionCount, which
	/// default to 1.2 s, 0.9 s and 1.
	/// </summary>
	[Serializable]
	public class CoinTrailSettings
	{
		public Transform origin;
		public float lifetime = 1.200f;
		public float duration = 0.900f;
		public float minEmissionRate = 6f;
		public float maxEmissionRate = 20f;
		public int emissionCount = 1;
        public float sizeMultiplier = 1;

		public CoinTrailSettings() : this (1.200f, 0.900f)
		{
		}

		public CoinTrailSettings(float lifetime) : this(lifetime, 0.900f)
		{
		}
        
		public CoinTrailSettings(float lifetime, float duration) : this(lifetime, duration, 1)
		{
		}

		public CoinTrailSettings(float lifetime, float duration, int emissionCount)
		{
			this.lifetime = lifetime;
			this.duration = duration;
			this.emissionCount = emissionCount;
		}

		public float GetEmissionRate(float elapsed, AnimationCurve emissionCurve)
		{
			// Blends the rate from min to max by the curve at elapsed/duration, unclamped; a curve
			// value of 0.5 with 6 and 20 gives 13 per second, a period near 0.077 s.
			return Mathf.LerpUnclamped(minEmissionRate, maxEmissionRate, emissionCurve.Evaluate(elapsed / duration));
		}

		public float GetEmissionPeriod(float elapsed, AnimationCurve emissionCurve)
		{
			return 1f/GetEmissionRate(elapsed, emissionCurve);
		}
	}

	public ParticleSystem trail;
	public ParticleSystem fountain;

	[SerializeField] private SoundClip singleCoin;
	[SerializeField] AnimationCurve emissionCurve;
	
	bool play;
	float startTime;
	float timeToEmission;
	CoinTrailSettings settings;
	Vector3 toPosition;

	public void Play(CoinTrailSettings settings, Transform target)
	{
		Play(settings, target, null);
	}
	
	public void Play(CoinTrailSettings settings, Transform target, UnityAction onComplete)
	{
		this.settings = settings;

		// The target is converted relative to this transform by ApplicationManager; settings must
		// be assigned first because Orient reads settings.lifetime.
		toPosition = ApplicationManager.instance.WorldToObject(target.position, transform);

		Orient(settings.origin ?? transform, toPosition);

		play = true;
		startTime = Time.time;
		timeToEmission = settings.GetEmissionPeriod(0f, emissionCurve);

        StartCoroutine(PlayCoinSounds(-2.2f, 0f, trail.startLifetime * 0.6f, 0.05f));
		// Orient has just set trail.startLifetime to settings.lifetime, so the fountain waits one
		// particle flight.
		StartCoroutine(WaitForTrail(trail.startLifetime, toPosition, onComplete));
	}

	void Update()
	{
		if(play && settings != null)
		{
			float elapsed = Time.time - startTime;

			if(settings.origin)
			{
				Orient(settings.origin, toPosition);
			}

			if(elapsed <= settings.duration)
			{
				timeToEmission -= Time.deltaTime;
				
				if(timeToEmission <= 0f)
				{
					// The next countdown is the period at the current elapsed time minus the
					// leftover countdown, which is zero or negative; at most one batch is emitted
					// per frame.
					timeToEmission = settings.GetEmissionPeriod(elapsed, emissionCurve) - timeToEmission;
					trail.startSize = UnityEngine.Random.Range(7f, 10f) * settings.sizeMultiplier;
					trail.Emit(settings.emissionCount);
				}
			}
			else
			{
				play = false;
			}
		}
	}

	void Orient(Transform origin, Vector3 to)
	{
		Vector3 from = origin.position;
		Vector3 diff = to - from;
		
		trail.startLifetime = settings.lifetime;
		// Speed is distance over lifetime, so particles arrive as they expire: 6 units with 1.2 s
		// gives 5 units per second.
		trail.startSpeed = diff.magnitude / trail.startLifetime;
		
		trail.transform.position = from;
		trail.transform.rotation = Quaternion.LookRotation(diff);
	}

	IEnumerator WaitForTrail(float delay, Vector3 fountainPosition, UnityEngine.Events.UnityAction onComplete)
	{
		yield return new WaitForSeconds(delay);

		fountain.transform.localPosition = transform.InverseTransformPoint(fountainPosition);
		fountain.transform.rotation = Quaternion.LookRotation(Vector3.up);
		fountain.Play();

        StartCoroutine(PlayCoinSounds(0f, 3f, settings.duration * 0.7f, 0.05f));

		if(onComplete != null)
		{
			onComplete();
		}
	}

    IEnumerator PlayCoinSounds(float startPitch, float endPitch, float duration, float interval)
    {
        float t = duration;
        while (t > 0f)
        {
            yield return new WaitForSeconds(interval);

            AudioObject obj = singleCoin.Play();
            if (obj)
            {
                // The pitch input moves from startPitch to endPitch as t counts down; the first
                // sound, one interval in, uses startPitch, and roughly duration/interval sounds
                // play.
                float p = Mathf.LerpUnclamped(startPitch, endPitch, (1f - (t / duration)));
                obj.pitch = AudioObject.TransformPitch(p);
            }
            
            t -= interval;
        }
    }
}
