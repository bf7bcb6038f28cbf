/*
 * Pause menu for a puzzle. Showing it slides the panel in, dims the puzzle behind it, hides the
 * header, pauses the puzzle and the dialogue, and subscribes the button handlers. Hiding it undoes
 * each of these steps. The help button slides the panel off to the left and deactivates it without
 * hiding it, so the puzzle stays paused. AnimateInFromHelp later brings the panel back the same
 * way, and input stays blocked while either slide runs. The slides and the slide-in use unscaled
 * time, so they play while the puzzle is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzlePauseOverlay : BaseOverlay
{
	public Text chapterLabel;
	public Text puzzleLabel;
	public IconButton resumeButton;
	public LabelButton restartButton;
	public LabelButton helpButton;
	public LabelButton quitButton;
	public IconButton musicButton;
	public IconButton soundButton;
	public SoundClip pauseAudio;

	protected override void OnShow()
	{
		if (LevelManager.currentLevel.chapter.IsTutorial)
		{
			chapterLabel.text = string.Empty;
		}
		else
		{
			// The index is appended to a fixed "0", so chapter 3 looks up "chapter_title_03".
			chapterLabel.text = Lingo.localization.Get("chapter_title_0" + LevelManager.currentLevel.chapter.index);
		}
		// Level indices start at 0, so the first puzzle shows as "— <label> 1 —".
		puzzleLabel.text = "— " + Lingo.localization.Get("puzzle_pause_label") + " " + (LevelManager.currentLevel.index + 1) + " —";

		// The panel starts 2200 units below its anchor and eases up to it after 0.2 s. It ignores
		// the time scale, because the puzzle is paused a few lines further down.
		_rectTransform.SetY(-2200f);
		_rectTransform.DOAnchorPos(Vector2.zero, 0.35f)
			.SetEase(Ease.OutCubic)
			.SetUpdate(UpdateType.Normal, true)
			.SetDelay(0.2f);

		// These subscriptions are removed in OnHide. Each show must be paired with a hide, or the
		// handlers would be added twice and fire twice per click.
		resumeButton.OnButtonClick += OnResumeClick;
		restartButton.OnButtonClick += OnRestartClick;
		quitButton.OnButtonClick += OnQuitClick;
		musicButton.OnButtonClick += OnMusicClick;
		soundButton.OnButtonClick += OnSoundClick;
		helpButton.OnButtonClick += OnHelpClick;

		PuzzleManager.instance.puzzleUI.overlay.Show();
		// The overlay fades only to 0.9 alpha, so the puzzle stays faintly visible behind the
		// menu.
		PuzzleManager.instance.puzzleUI.overlay.FadeIn(0.35f, 0f, 0.9f);
		pauseAudio.Play();
		UpdateMusicIcon();
		UpdateSoundIcon();
		PuzzleManager.instance.puzzleUI.header.Hide();
		PuzzleManager.instance.Pause(true);
		DialogueManager.instance.Pause();
		FixButtonColors();

		// While the user's ftue flag is set, quitting is blocked. Otherwise the button is enabled
		// again, in case an earlier show disabled it.
		if (User.Instance.ftue)
		{
			quitButton.Disable();
		}
		else
		{
			quitButton.Enable();
		}

		ApplicationManager.instance.analyticsManager.LogPuzzlePauseScreen(LevelManager.currentLevel.chapter.index, LevelManager.currentLevel.index);
	}

	protected override void OnHide()
	{
		resumeButton.OnButtonClick -= OnResumeClick;
		restartButton.OnButtonClick -= OnRestartClick;
		quitButton.OnButtonClick -= OnQuitClick;
		musicButton.OnButtonClick -= OnMusicClick;
		soundButton.OnButtonClick -= OnSoundClick;
		helpButton.OnButtonClick -= OnHelpClick;

		// This mirrors OnShow. The dim overlay fades out faster (0.15 s) than it faded in, then
		// the header, the puzzle and the dialogue come back.
		PuzzleManager.instance.puzzleUI.overlay.FadeOut(0.15f, 0f);
		PuzzleManager.instance.puzzleUI.header.Show();
		PuzzleManager.instance.Resume();
		DialogueManager.instance.Unpause();
	}

	private void UpdateMusicIcon()
	{
		if (AudioManager.isMusicOn)
		{
			musicButton.icon.sprite = LibraryManager.GetSprite("icon-lrg-music-on");
		}
		else
		{
			musicButton.icon.sprite = LibraryManager.GetSprite("icon-lrg-music-off");
		}
	}

	private void UpdateSoundIcon()
	{
		if (AudioManager.isSFXOn)
		{
			soundButton.icon.sprite = LibraryManager.GetSprite("icon-lrg-sound-on");
		}
		else
		{
			soundButton.icon.sprite = LibraryManager.GetSprite("icon-lrg-sound-off");
		}
	}

	private void DisableScreenInput()
	{
		resumeButton.DisableClick();
		restartButton.DisableClick();
		helpButton.DisableClick();
		quitButton.DisableClick();
		musicButton.DisableClick();
		soundButton.DisableClick();
	}

	private void EnableScreenInput()
	{
		resumeButton.EnableClick();
		restartButton.EnableClick();
		helpButton.EnableClick();
		quitButton.EnableClick();
		musicButton.EnableClick();
		soundButton.EnableClick();
	}

	private void AnimateOutLeft()
	{
		DisableScreenInput();
		// The panel keeps its current y and slides to x = -2800, which is off screen. Only when
		// the slide completes is the GameObject deactivated.
		var pos = new Vector2(-2800f, _rectTransform.anchoredPosition.y);
		_rectTransform.DOAnchorPos(pos, 0.35f)
			.SetUpdate(UpdateType.Normal, true)
			.OnComplete(HideFromHelp);
	}

	private void AnimateInLeft()
	{
		DisableScreenInput();
		// The panel starts at the same off-screen x that AnimateOutLeft ends on. Clicks come back
		// only when the slide completes, so no button can be pressed mid-animation.
		_rectTransform.SetX(-2800f);
		_rectTransform.DOAnchorPos(Vector2.zero, 0.35f)
			.SetUpdate(UpdateType.Normal, true)
			.OnComplete(EnableScreenInput);
	}

	public void AnimateInFromHelp()
	{
		// The panel must be reactivated first, because HideFromHelp deactivated it and tweens on
		// an inactive object would not be visible.
		gameObject.SetActive(true);
		AnimateInLeft();
	}

	public void OnResumeClick()
	{
		Hide();
	}

	private void OnRestartClick()
	{
		PuzzleManager.instance.RestartLevel();
	}

	public void OnQuitClick()
	{
		// An abandon is logged with the attempt count except when running inside the level editor.
		// The level is quit in both cases.
		if (!ApplicationGlobals.isLevelEditor)
		{
			var level = LevelManager.currentLevel;
			ApplicationManager.instance.analyticsManager.LogPuzzleAbandon(
				level.chapter.index, level.index, User.Instance.puzzleAttempts);
		}

		PuzzleManager.instance.QuitLevel();
	}

	private void OnMusicClick()
	{
		AudioManager.ToggleMusic();
		UpdateMusicIcon();
	}

	private void OnSoundClick()
	{
		AudioManager.ToggleSFX();
		UpdateSoundIcon();
	}

	private void OnHelpClick()
	{
		AnimateOutLeft();
		ApplicationManager.instance.ui.puzzleHelp.Show();
	}

	private void OnPSNClick()
	{
		// A null or empty signed-in id counts as not signed in, which starts a connection. Any
		// other value signs the user out.
		if(PSNBinding.signedInPSNId == null || PSNBinding.signedInPSNId == string.Empty)
		{
			PSNBinding.ConnectToPSNWithNewUser();
		}
		else
		{
			PSNBinding.SignOut();
		}
	}

	/// <summary>
	/// Resets the resume, sound, music, restart and quit buttons to their resting "Up" colours, so
	/// none of them still looks pressed from the last time the menu was open.
	/// </summary>
	private void FixButtonColors()
	{
		resumeButton.icon.color = resumeButton.colorBorderUp;
		resumeButton.border.color = resumeButton.colorBorderUp;
		resumeButton.background.color = resumeButton.colorBackgroundUp;

		soundButton.icon.color = soundButton.colorBorderUp;
		soundButton.border.color = soundButton.colorBorderUp;
		soundButton.background.color = soundButton.colorBackgroundUp;

		musicButton.icon.color = musicButton.colorBorderUp;
		musicButton.border.color = musicButton.colorBorderUp;
		musicButton.background.color = musicButton.colorBackgroundUp;

		restartButton.label.color = restartButton.colorBorderUp;
		restartButton.border.color = restartButton.colorBorderUp;
		restartButton.background.color = restartButton.colorBackgroundUp;

		quitButton.label.color = quitButton.colorBorderUp;
		quitButton.border.color = quitButton.colorBorderUp;
		quitButton.background.color = quitButton.colorBackgroundUp;
	}

	/// <summary>
	/// This deactivates the panel directly instead of calling Hide, so OnHide's unpausing and
	/// unsubscribing don't run while help is open.
	/// </summary>
	private void HideFromHelp()
	{
		gameObject.SetActive(false);
	}
}
