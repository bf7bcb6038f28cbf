/*
 * Shows the journal prop and fires its Open trigger on OpenBook, and plays scribbling on
 * JournalWrite. It hides the book and stops scribbling on CloseBook and also whenever the state
 * exits, so an interrupted clip does not leave the book out.
 */
using Malee.Hive.Animation;
using UnityEngine;

public class DrakeJournalBehaviour : DrakeAnimationBehaviour
{
	private int journalTrigger;

	public override void Initialize ()
	{
		base.Initialize();

		journalTrigger = Animator.StringToHash("Open");

		behaviours.SubscribeEvent("OpenBook", OnOpen);
		behaviours.SubscribeEvent("CloseBook", OnClose);
		behaviours.SubscribeEvent("JournalWrite", OnWrite);
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		OnClose();
	}

	private void OnWrite()
	{
		sounds.journalScribble.Play();
	}

	private void OnOpen()
	{
		context.journal.gameObject.SetActive(true);
		context.journal.SetTrigger(journalTrigger);
	}

	private void OnClose()
	{
		sounds.journalScribble.Stop();
		context.journal.gameObject.SetActive(false);
	}
}
