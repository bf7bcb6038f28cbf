using UnityEngine;
using DG.Tweening;

public class OrbMovement : MonoBehaviour
{
	public ParticleSystem coins;
	public ParticleSystem clouds1;
	public ParticleSystem clouds2;
	public Transform mesh;
	public CardPackBurst burst;

	private Transform coinTarget;
	private float startTime;
	private float duration;

	/// <summary>
	/// stars is not used here; playCoins alone decides whether coins are emitted.
	/// </summary>
	public void Play(Transform coinTarget, float duration, int stars, bool playCoins)
	{
		this.coinTarget = coinTarget;
		this.duration = duration;

		// Unparented so the coin particles stay in world space while LateUpdate moves and aims
		// them.
		coins.transform.parent = null;
		coins.transform.localScale = Vector3.one;

		Orient();

		//Play coins?
		if (playCoins)
		{
			coins.emissionRate = 30f;

			// The coins start 1.05 seconds after Play.
			DOVirtual.DelayedCall(1.05f, () =>
			{
				coins.Play();
			});
		}
	}

	void LateUpdate()
	{
		//Aim the star vortex towards the heads-up coin target (if available)
		if (coinTarget)
		{
			Orient();
		}
	}

	void Orient()
	{
		//Position coins at the swinger
		coins.transform.position = transform.position;

		//Orient and attract the particles towards the coin target
		Vector3 toCoinTarget = coinTarget.position - coins.transform.position;

		// A start speed of 1.2 times the distance carries particles past the target within about
		// one second; at 10 units that is 12 units per second.
		coins.startSpeed = toCoinTarget.magnitude * 1.2f;
		coins.transform.rotation = Quaternion.LookRotation(toCoinTarget);
	}
}
