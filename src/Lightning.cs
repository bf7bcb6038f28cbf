using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Script that automatically animates the intensity of a light component
/// in a random backgrounded blinking formation, with optional sound effect.
/// Requires gameObject to have a light component
/// </summary>
public class Lightning : MonoBehaviour
{
	[Header("General properties")]
	public float maxIntensity;

	[Header("Strike properties")]
	public float minPauseBetweenStrikes;
	public float strikeInDuration;
	public float strikeOnDuration;
	public float strikeOutDuration;

	[Header("Randomization")]
	public float maxPauseRandomRange;
	public float strikeInRandomRange;
	public float strikeOnRandomRange;
	public float strikeOutRandomRange;

	[Header("Sound")]
	public SoundClip thunderSound;

	//Private refs
	private float _startIntensity;

	//Component refs
	private Light light;

	void Start()
	{
		this.light = this.gameObject.GetComponent<Light>();

		this._startIntensity = this.light.intensity;

		this.StartLightning();
	}

	/// <summary>
	/// Starts an async lightning strike using coroutines
	/// </summary>
	void StartLightning()
	{
		StartCoroutine(this.Strike());
	}

	IEnumerator Strike()
	{
		Debug.Log("Strike");

		// The pause is drawn from minPauseBetweenStrikes to minPauseBetweenStrikes +
		// maxPauseRandomRange, so with 5 and 3 each strike waits 5 to 8 seconds.
		yield return new WaitForSeconds(Random.Range(
			this.minPauseBetweenStrikes,
			this.minPauseBetweenStrikes + this.maxPauseRandomRange));

		float inDuration = Random.Range(0, this.strikeInRandomRange) + this.strikeInDuration;
		// The light needs a Light component, because GetComponent in Start returns null without
		// one.
		this.light.DOIntensity(this.maxIntensity, inDuration).SetEase(Ease.InOutBounce);

		if (this.thunderSound != null)
		{
			this.thunderSound.Play();
		}

		// The hold time includes the ramp-up, so the light stays at full for strikeOnDuration plus
		// the random extra after it reaches maxIntensity.
		float onDuration = inDuration + this.strikeOnDuration + Random.Range(0, this.strikeOnRandomRange);

		yield return new WaitForSeconds(onDuration);

		float outDuration = this.strikeOutDuration + Random.Range(0, this.strikeOutRandomRange);
		// The tween uses only the base strikeOutDuration; the wait below uses the randomised
		// outDuration.
		this.light.DOIntensity(this._startIntensity, this.strikeOutDuration).SetEase(Ease.InOutBounce);

		yield return new WaitForSeconds(outDuration);

		// Each strike starts a new coroutine and then ends, so one strike chain runs at a time.
		this.StartLightning();
	}
}
