/*
 * Hides the drake and freezes its animator on state entry, then after waitDelay seconds, through a
 * DOTween delayed call, shows it and resumes; the "OnEnterLand" event plays the landing sounds.
 */
using DG.Tweening;
using Malee.Hive.Animation;
using UnityEngine;
using UnityEngine.Events;

public class DrakeEnterBehaviour : DrakeAnimationBehaviour {

	[SerializeField] 
	private float waitDelay = 0.75f;


	private Renderer[] renderers;


	public override void Initialize() {
		base.Initialize();

		behaviours.SubscribeEvent("OnEnterLand", OnLand);
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// A non-null array marks a wait in progress, so re-entry does not restart it; Play resets
		// it.
		if (renderers == null) {
			renderers = player.gameObject.GetComponentsInChildren<Renderer>();


			ToggleRenderers(renderers, false);


			animator.speed = 0f;
			
			DOVirtual.DelayedCall(waitDelay, Play);
		}
	}

	private void Play() {
		ToggleRenderers(renderers, true);


		renderers = null;


		animator.speed = 1f;
	}

	private void ToggleRenderers(Renderer[] renderers, bool enabled) {
		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = enabled;
		}
	}

	private void OnLand() {
		sounds.landSound.Play();

		sounds.landVOSound.Play();
	}

}
