using UnityEngine;
using DG.Tweening;

/// <summary>
/// Used to trigger the revive smoke effect, which consists of a group of particle systems placed in the scene.
/// </summary>
public class ReviveSmoke : MonoBehaviour
{
	//The particle system to play on the player's location
	[SerializeField]
	private ParticleSystem redSmoke;

	//The particle system to play on the player's drop position
	[SerializeField]
	private ParticleSystem dropSmoke;

	//A mesh of the ground to place at the drop position
	[SerializeField]
	private Transform ground;

	/// <summary>
	/// Seconds after PlayEnd before the pool reclaims this object; it should cover the longest
	/// particle lifetime in the group.
	/// </summary>
	[SerializeField]
	private float despawnTime = 4f;

	/// <summary>
	/// The spiral runs for the revive duration times this value, so at 2 it is still moving when
	/// the revive ends and PlayEnd kills it.
	/// </summary>
	[SerializeField]
	private float spiralDurationMultiplier = 2f;

	[SerializeField]
	private float spiralSpeed = 1.7f;

	[SerializeField]
	private float spiralFrequency = 25f;

	[SerializeField]
	private SpiralMode spiralMode = SpiralMode.ExpandThenContract;

	/// <summary>
	/// Play the start effects
	/// </summary>
	/// <param name="duration">The duration of the revive process</param>
	public void PlayStart(float duration)
	{
		// The drop smoke stays hidden until PlayEnd moves it to the landing spot.
		dropSmoke.gameObject.SetActive(false);

		redSmoke.Play();
		redSmoke.transform.localPosition = Vector3.zero;

		// Depth 0 keeps the spiral flat around the up axis, so the red smoke circles at a constant
		// height.
		redSmoke.transform.DOSpiral(duration * spiralDurationMultiplier, Vector3.up, mode: this.spiralMode, speed: this.spiralSpeed, frequency: this.spiralFrequency, depth: 0);
	}

	/// <summary>
	/// Play the end effects
	/// </summary>
	/// <param name="dropPosition">Where to show the drop smoke effect</param>
	public void PlayEnd(Vector3 dropPosition)
	{	
		// Kills any tweens whose target is this transform or the red smoke transform before it is reparented and despawned.
		DOTween.Kill(transform);
		DOTween.Kill(redSmoke.transform);

		// Keeping the world position while reparenting lets the effect stay where it is after the
		// player moves on or is removed.
		transform.SetParent(PuzzleEntitiesManager.instance.transform, true);
		transform.localScale = Vector3.one;

		dropSmoke.gameObject.SetActive(true);
		dropSmoke.transform.position = dropPosition;
		// Rotated 90 degrees on X so the drop smoke emits along the ground plane.
		dropSmoke.transform.rotation = Quaternion.Euler(90, 0, 0);
		dropSmoke.Play();

		Vector3 groundPosition = dropPosition;

		// The ground mesh sits at a fixed height of 0.3 whatever height the drop position has.
		groundPosition.y = 0.3f;

		ground.transform.position = groundPosition;
		ground.transform.rotation = Quaternion.identity;

		//Despawn after the particles have finished
		PuzzleManager.instance.pool.Despawn(transform, despawnTime);
	}
}
