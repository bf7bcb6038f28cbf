/*
 * Drives the sounds of the puzzle-complete sequence. `Start` works out whether coins should play
 * from a per-chapter, per-level `PlayerPrefs` key. `Initialize` picks the emote sound from the
 * star count. The `Play*` methods play their clip only when one is assigned.
 */
using UnityEngine;
using DG.Tweening;

public class PuzzleCompleteSequence : MonoBehaviour
{
	public Transform orb;
	public Transform pivot;
	public OrbMovement effect;
	public OrbSmoke smoke;
	public SoundClip audioSwing;
	public SoundClip audioLand;
	public SoundClip audioOrb;
	public SoundClip audioOrbNoCoins;
	public SoundClip audioNateEmote;
	public SoundClip audioNateEmoteNegative;
	public Transform coinTarget;

	private GameObject burst;
	private Animator animator;
	private int _stars;
	private bool _playCoins;

	private void Awake()
	{
		this.animator = this.GetComponent<Animator>();
	}

	void Start()
	{
		this.animator.speed = 1;

		//Should play coins?
		if (LevelManager.currentLevel)
		{
			//Only play coins for story mode
			if (!LevelManager.currentLevel.chapter.IsTutorial)
			{
				//Only play coins if it is first playthrough
				if (PlayerPrefs.GetInt("CoinsForChapter:" + LevelManager.currentLevel.chapter.index + "Level:" + LevelManager.currentLevel.index) == 0)
				{
					this._playCoins = true;
				}
				else
				{
					this._playCoins = false;
				}
			}
		}
	}

	public void Initialize(int stars, bool playCoins)
	{
		this._stars = stars;

		// Exactly one star plays the negative emote; any other count plays the normal one.
		if (this._stars == 1)
		{
			if (this.audioNateEmoteNegative != null)
			{
				this.audioNateEmoteNegative.Play();
			}
		}
		else if (this.audioNateEmote != null)
		{
			this.audioNateEmote.Play();
		}
	}

	public void PlaySwing()
	{
		if (this.audioSwing != null)
		{
			this.audioSwing.Play();
		}
	}

	public void PlayLand()
	{
		if (this.audioLand != null)
		{
			this.audioLand.Play();
		}
	}

	public void PlayOrb()
	{
	}

	public void PlaySmoke()
	{
	}
}
