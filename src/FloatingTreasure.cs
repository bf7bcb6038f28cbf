/*
 * Collectible treasure that bobs and spins while uncollected; on collect it swaps its container
 * for the collect effect and asks the entities manager to remove it 2.5 seconds later.
 */
using Malee;
using DG.Tweening;
using UnityEngine;


public class FloatingTreasure : FloatingToken {

	public Wobble positionWobble;
	public Wobble rotationWobble;

	public Transform model;
	public GameObject container;
	public GameObject collectEffect;

	protected override void OnInitialize () {

		name = "Floating Treasure - " + _coordinate;

	}

	protected override void OnCollect () {
		container.SetActive (false);

		collectEffect.SetActive (true);
		collectEffect.transform.rotation = model.rotation;

		collectSound.Play ();
		DOVirtual.DelayedCall (2.5f, () => PuzzleEntitiesManager.instance.RemoveToken(this, true));
	}

	protected override void OnUpdate () {
		model.localPosition = positionWobble.Update ();
		model.localEulerAngles += Vector3.up * 2f;
	}

}
