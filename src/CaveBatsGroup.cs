/*
 * Cycles bat emitters one at a time: after a random initial delay, one emitter is shown and plays,
 * and when its clip ends NextBats hides it and shows another.
 */
using UnityEngine;
using DG.Tweening;


public class CaveBatsGroup : MonoBehaviour
{
	public CaveBats[] batEmitters;
	public int initialMinimumDelay = 10;
	public int initialMaximumDelay = 30;
	
	private CaveBats current;
	private int last = -1;

	void Awake()
	{
		SetUp();
		HideAll();
		// Integer range with an exclusive maximum: the defaults 10 and 30 give a first delay of 10
		// to 29 seconds.
		DOVirtual.DelayedCall(Random.RandomRange(initialMinimumDelay, initialMaximumDelay), NextBats);
	}

	private void SetUp()
	{
		foreach(CaveBats bats in batEmitters)
		{
			bats.caveBatsGroup = this;
		}
	}

	public void NextBats()
	{
		if(current != null)
		{
			current.StopEmit();
			current.gameObject.SetActive(false);
		}
		
		int index = pos();
		last = index;
		current = batEmitters[index];
		current.gameObject.SetActive(true);
		current.Emit();
	}
	
	/// <summary>
	/// Picks a random index and rerolls while it equals the last one; with a single emitter, that
	/// index repeats.
	/// </summary>
	private int pos()
	{
        int index = Random.Range(0, batEmitters.Length);
        if (index == last && batEmitters.Length > 1) return pos();
		return index;
	}
	
	private void HideAll()
	{
		foreach(CaveBats bats in batEmitters)
		{
			bats.StopEmit();
			bats.gameObject.SetActive(false);
		}
	}

	private void MuteAll()
	{
		foreach(CaveBats bats in batEmitters)
		{
			bats.MuteBats();
		}
	}

	public void StopEmit()
	{
		HideAll();
		MuteAll();
	}
}
