/*
 * Treasure-chest prize. On top of the base pop-in it starts the chest animation, and once the
 * chest opens it flies a coin trail to the header's coin icon. When the trail arrives it credits a
 * fixed number of coins, saves the user and refreshes the header.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzlePrizeChest : PuzzlePrizeModel
{
	[SerializeField] private Animator chestAnimator;
	[SerializeField] private CoinTrail coins;
	[SerializeField] private SoundClip openSound;

	public override void Play(
		ModelWobble modelWobble,
		float tweenDuration,
		float tweenDelay,
		bool playSound)
	{
		base.Play(modelWobble,
			tweenDuration,
			tweenDelay,
			playSound);
        coins.gameObject.SetActive(false);
		// This delay ignores the time scale. For example, tweenDelay 0.4 starts the chest
		// animation 0.6 s later.
		DOVirtual.DelayedCall(tweenDelay * 1.5f, () =>
		{
			chestAnimator.SetBool("start", true);
		});
	}

	private void OnChestOpen()
	{
		openSound.Play();
		DOVirtual.DelayedCall(0.4f, () =>
		{
			coins.gameObject.SetActive(true);
			// The trail is moved to the chest's parent while keeping its world position, so it can
			// travel toward the header without moving with the chest model.
			coins.transform.SetParent(transform.parent, true);
			coins.transform.localScale = Vector3.one;
            Transform target = ApplicationManager.instance.ui.header.coins.transform.FindChild("Coins Icon");
			coins.Play(new CoinTrail.CoinTrailSettings(1.1f),
				target, () =>
			{
				var chestValue = 800;
				User.Instance.coins += chestValue;
				User.Save();
				ApplicationManager.instance.ui.header.UpdateStats(true);
			});
		}, false);
	}
}
