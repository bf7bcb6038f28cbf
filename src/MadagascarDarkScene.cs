/*
 * When intros may play, spawns the intro prefab under the scene and hides the foreground
 * silhouettes. A LevelStart with the intro flag shows the intro, starts its music and triggers its
 * animator, and OnLevelReady hides it eight seconds later. StartIntro relies on SpawnIntro having
 * set _intro.
 */
using UnityEngine;
using DG.Tweening;


public class MadagascarDarkScene : BaseScene
{
	private void OnLevelReady()
	{
		if (_intro != null)
		{
			DOVirtual.DelayedCall(8f, () => {
				_intro.gameObject.SetActive(false);
			});
		}
	}

	protected override void SetProperties()
	{
		base.SetProperties();
	}
	
	protected override void SpawnIntro()
	{
		// The Foreground shouldn't draw over the Sully Intro
        if (_foreground != null) _foreground.gameObject.SetActive(false);
		
		string introPath = "Environment/Sully Intro";
		Transform introPrefab = Resources.Load<Transform>(introPath);
		_intro = PuzzleManager.instance.pool.Spawn(introPrefab, transform);
		_sullyAnimator = _intro.GetComponentInChildren<Animator>();
	}
	
	protected override void StartIntro()
	{
		_intro.gameObject.SetActive(true);
		SullyIntroSequence sequence = _intro.GetComponent<SullyIntroSequence>();
		if(sequence != null) sequence.introMusic.Play();
		// The Play trigger fires 0.7 seconds after the intro object is shown.
		DOVirtual.DelayedCall(0.7f, () => {
			_sullyAnimator.SetTrigger("Play");
		});
	}
}
