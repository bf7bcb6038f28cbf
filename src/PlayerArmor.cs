/*
 * Hides the player's armor and skirt meshes and puts a spawned armor effect in their place, with a
 * stumble and breaking sounds; Reset shows the meshes again. Initialize must run first, since it
 * finds both transforms by name under this object.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerArmor : GameBehaviour 
{
	#region Fields

	private Transform _skinnedArmor;
	private Transform _skinnedSkirt;

	#endregion

	#region Monobehaviours

	private void Update()
	{
		// Releasing A breaks the armor off and releasing Z restores it.
		if(Input.GetKeyUp(KeyCode.A))
		{
			AnimateArmorOff();
		}
		else if(Input.GetKeyUp(KeyCode.Z))
		{
			Reset();
		}
	}

	#endregion

	#region Public

	public void Initialize()
	{
		SetProperties();
	}

	public void Reset()
	{
		_skinnedArmor.gameObject.SetActive(true);
		_skinnedSkirt.gameObject.SetActive(true);
	}

	public void AnimateArmorOff()
	{
		_skinnedArmor.gameObject.SetActive(false);
		_skinnedSkirt.gameObject.SetActive(false);

		// instantiate panels
		var speed = PuzzleEntitiesManager.instance.player.animator.animator.GetFloat("Speed");
		var position = _skinnedArmor.position;
		// The effect goes ahead of the armor along the player's facing by half the animator's
		// Speed value and drops to ground height: a Speed of 2 puts it 1 unit forward at y 0.
		position += (PuzzleEntitiesManager.instance.player.transform.forward * (speed / 2f));
		position.y = 0f;
		var rotation = _skinnedArmor.rotation;
		PuzzleEffectsManager.instance.SpawnEffect(PuzzleLocation.Effect.PlayerArmor, position, Quaternion.Euler(0f, 0f, 0f));

		// make player stumble
		PuzzleEntitiesManager.instance.player.animator.Stumble();

		// play the sound
		PuzzleEntitiesManager.instance.player.animator.Sounds.armorBreaking.Play();
		PuzzleEntitiesManager.instance.player.animator.Sounds.armorBreakingGrunt.Play();
	}

	#endregion

	#region Private

	private void SetProperties()
	{
		_skinnedArmor = transform.FindDeepChild("Armor");
		_skinnedSkirt = transform.FindDeepChild("skirt");
	}

	private void SlowDown()
	{
		var originalSpeed = PuzzleEntitiesManager.instance.player.animator.animator.speed;
		var speedInterval = originalSpeed / 2f;
		var speed = originalSpeed;
		DOTween.To(() => speed, t => speed = t, speedInterval, 0.15f)
			.SetEase(Ease.InCubic)
			.SetLoops(2, LoopType.Yoyo)
			.OnUpdate(() => 
			{
				PuzzleEntitiesManager.instance.player.animator.animator.speed = speed;
			});
	}

	#endregion
}
