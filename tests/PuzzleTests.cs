using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Puzzle scene: a level loads with Drake on the board, the revive snapshot restores the board, hints cost orbs.
public class PuzzleTests
{
	public PuzzleTests()
	{
		Game.Fresh(true, true);
		LevelManager.SetCurrentLevel(Game.Level(0, 0));
		ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
		Game.Until(() => PuzzleEntitiesManager.instance != null && PuzzleEntitiesManager.instance.player != null, 300);
		EngineHost.RunFrames(100);
	}

	// Chapter 0 level 0 has an intro cutscene: its clip's events bring Drake in and hand the camera back, once.
	[Fact]
	public void IntroCutscenePlaysOnceThenTheLevelIsReady()
	{
		Game.Until(() => !PuzzleManager.instance.isPaused, 300);
		Assert.True(PuzzleEntitiesManager.instance.player.gameObject.activeSelf);
		Assert.False(LevelManager.CanPlayIntro());
	}

	// A restarted level's tiles rise into place from below over several frames, not in one jump.
	[Fact]
	public void TilesRiseIntoPlaceWhenTheLevelLoads()
	{
		PuzzleTilesManager old = PuzzleTilesManager.instance;
		PuzzleManager.instance.RestartLevel();
		Game.Until(() => PuzzleTilesManager.instance != old && PuzzleTilesManager.instance != null && PuzzleTilesManager.instance.GetAllTiles().Count > 0, 300);
		Transform model = PuzzleTilesManager.instance.GetAllTiles()[0].child.GetChild(0);
		Assert.Equal(-20f, model.localPosition.y);
		Game.Until(() => model.localPosition.y > -20f, 30);
		Assert.True(model.localPosition.y < 0f);
		Game.Until(() => model.localPosition.y == 0f, 60);
	}

	// The back key pauses (time stops) and resumes; quitting, past the first-time flow, returns to the chapter's map.
	[Fact]
	public void PauseStopsTimeAndQuitReturnsToTheMap()
	{
		PuzzlePauseOverlay pause = PuzzleManager.instance.puzzleUI.pause;
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrame();
		Assert.True(pause.isEnabled);
		Assert.Equal(0f, Time.timeScale);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrame();
		Assert.False(pause.isEnabled);
		Assert.Equal(1f, Time.timeScale);
		User.Instance.CompleteFTUE();
		pause.Show();
		pause.OnQuitClick();
		Game.Until(() => MainManager.instance != null && MainManager.instance.mainUI.levelSelect.isEnabled, 300);
	}

	// Leaving the level despawns its environment, which stops the location's music (the start's environments have no clip: one is set).
	[Fact]
	public void LeavingTheLevelStopsItsMusic()
	{
		SoundClip music = PuzzleEnvironmentManager.instance.environment.musicAudio;
		typeof(SoundClip).GetField("clipName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(music, "Puzzle Music");
		music.Play();
		Assert.True(AudioController.IsPlaying("Puzzle Music"));
		PuzzleManager.instance.QuitLevel();
		Game.Until(() => PuzzleEnvironmentManager.instance.environment == null, 60);
		Assert.False(AudioController.IsPlaying("Puzzle Music"));
	}

	// Past the first-time flow, dying after four moves offers the revive, which costs one orb and takes a move back.
	[Fact]
	public void DeathAfterFourMovesOffersAReviveForAnOrb()
	{
		Game.Until(() => !PuzzleManager.instance.isPaused, 300);
		LevelManager.SaveSnapshot();
		User.Instance.CompleteFTUE();
		for (int i = 0; i < 4; i++) PuzzleManager.instance.AddMove();
		User.Instance.orbs = 1;
		PuzzleEntitiesManager.instance.player.Death(PuzzleTileType.DartTrap);
		PuzzleReviveScreen revive = PuzzleManager.instance.puzzleUI.revive;
		Game.Until(() => revive.isEnabled, 300);
		EngineHost.RunFrames(15);
		revive.reviveButton.OnPointerClick(null);
		Game.Until(() => PuzzleManager.instance.moves == 3, 60);
		Assert.Equal(0, User.Instance.orbs);
	}

	// The pause panel and the key header read as sentences with the level's numbers (6 perfect moves), in English and in Spanish.
	[Fact]
	public void PausePanelAndKeyHeaderReadInEnglishAndSpanish()
	{
		Game.Until(() => !PuzzleManager.instance.isPaused, 300);
		User.Instance.CompleteFTUE();
		PuzzleUI ui = PuzzleManager.instance.puzzleUI;
		try
		{
			foreach (var (language, level, key) in new[] { (SystemLanguage.English, "— Level 1 —", "Key bonus\n5 moves"),
				(SystemLanguage.Spanish, "— Nivel 1 —", "Bono de llave\n4 movimientos") })
			{
				Lingo.localization.SetCurrentLanguage(language);
				ui.pause.Show();
				Assert.Equal(level, ui.pause.puzzleLabel.text);
				ui.pause.Hide();
				PuzzleManager.instance.AddMove();
				Assert.Equal(key, System.Text.RegularExpressions.Regex.Replace(ui.header.keyLabel.text, "<[^>]*>", ""));
			}
		}
		finally { Lingo.localization.SetCurrentLanguage(SystemLanguage.English); }
	}

	[Fact]
	public void ReviveSnapshotRestoresTheBoard()
	{
		Assert.Equal("Puzzle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		LevelManager.SaveSnapshot();
		string saved = LevelManager.levelSnapshot.levelString;
		Assert.Equal(Game.Level(0, 0).data, saved);
		LevelManager.SetEditorLevel(Game.Level(0, 1).data);
		LevelManager.SetLevelSnapshot();
		Assert.Equal(saved, LevelManager.currentLevelData.ConvertToString());
	}

	[Fact]
	public void RevealNeedsTwoOrbsAndResolveFour()
	{
		PuzzleHintOverlay hint = PuzzleManager.instance.puzzleUI.hint;
		User.Instance.orbs = 1;
		hint.Show();
		hint.revealButton.OnButtonClick();
		Assert.Equal(1, User.Instance.orbs);
		Assert.False(HintManager.isReveal);
		Assert.True(ApplicationManager.instance.ui.orbStore.isEnabled);

		User.Instance.orbs = 6;
		hint.Show();
		hint.revealButton.OnButtonClick();
		Assert.True(HintManager.isReveal);
		hint.Show();
		hint.resolveButton.OnButtonClick();
		Assert.True(HintManager.isResolve);
		Game.ForgetUser();
		Assert.Equal(0, User.Instance.orbs);
	}
}

// Past the level's help, winning the last tutorial level (the first two won before) records it, completes the tutorial, shows its map-piece prize and leaves for
// chapter select; from there the first-time flow runs through chapter 0's first level to its second.
public class TutorialWinTests
{
	[Fact]
	public void FirstTimeFlowRunsFromTheLastTutorialWinToChapterZeroLevelOne()
	{
		Game.OpenLevel(-1, 2);
		for (int i = 0; i < 2; i++) User.Instance.GameComplete(LocalData.TutorialChapter.GetLevel(i), 1, GameCompleteTests.Drake());
		PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
		EngineHost.RunFrames(30);
		PuzzleManager.instance.LevelWin();
		PuzzlePrizeOverlay prizes = PuzzleManager.instance.puzzleUI.prizeOverlay;
		Game.Until(() => prizes.isEnabled && Object.FindObjectOfType<PuzzlePrizeMapPiece>() != null, 400);
		Assert.Equal("— 1 of 2 map pieces found —", prizes.typeLabel.text);
		Assert.True(TutorialManager.IsCompleted());
		Assert.True(User.Instance.IsMapPieceUnlocked(LocalData.TutorialChapter.GetLevel(2).mapPiece));
		prizes.QuitPrizeOverlay();
		Game.Until(() => MainManager.instance != null && MainManager.instance.mainUI.chapterSelect.isEnabled, 300);
		// Still in the first-time flow, Select starts chapter 0's first level; its win leads through its prize to Sully's first
		// crate, the reminder question and the map, which replays the win and goes on to level 1, the flow completed and saved.
		Assert.True(User.Instance.ftue);
		MainManager.instance.mainUI.chapterSelect.OnSelectClick();
		Game.Until(() => PuzzleManager.instance != null && !PuzzleManager.instance.isPaused, 400);
		Assert.Same(Game.Level(0, 0), LevelManager.currentLevel);
		PuzzleManager.instance.LevelWin();
		prizes = PuzzleManager.instance.puzzleUI.prizeOverlay;
		Game.Until(() => prizes.isEnabled && Object.FindObjectOfType<PuzzlePrizeMapChapter>() != null, 400);
		prizes.nextButton.OnButtonClick();
		Game.Until(() => MainManager.instance != null && Object.FindObjectOfType<SullyRewardChestItem>() != null, 400);
		SullyRewardChestScreen chest = MainManager.instance.mainUI.sullyRewards;
		EngineHost.RunFrames(60);
		chest.openChestButton.OnPointerClick(null);
		Object.FindObjectOfType<SullyRewardChestItem>().gameObject.SendMessage("OnCrateOpen", SendMessageOptions.RequireReceiver);
		Game.Until(() => chest.nextButton.gameObject.activeInHierarchy, 300);
		chest.nextButton.OnPointerClick(null);
		PushConfirmationOverlay question = MainManager.instance.ui.screenManager.GetScreen<PushConfirmationOverlay>();
		Game.Until(() => question.isEnabled, 60);
		question.cancelButton.OnPointerClick(null);
		Game.Until(() => PuzzleManager.instance != null && LevelManager.currentLevel == Game.Level(0, 1), 900);
		Game.ForgetUser();
		Assert.False(User.Instance.ftue);
	}
}

// The last level of chapter 0 shows its artifact, then its chapter reward card; each is shared from the prize overlay as a picture.
public class PrizeShareTests
{
	readonly PuzzlePrizeOverlay prizes;

	// The level is won past the first-time flow, until its first prize (the artifact) shows.
	public PrizeShareTests()
	{
		Game.OpenLevel(0, 3);
		User.Instance.CompleteFTUE();
		PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
		PuzzleManager.instance.LevelWin();
		prizes = PuzzleManager.instance.puzzleUI.prizeOverlay;
		Game.Until(() => prizes.isEnabled && prizes.shareButton.gameObject.activeSelf, 400);
	}

	[Fact]
	public void ArtifactAndRewardCardAreShared()
	{
		Assert.Equal("Prologue Artifact", prizes.nameLabel.text);
		prizes.shareButton.OnButtonClick();
		Game.Until(() => System.IO.Directory.GetFiles(Game.Folder, "share-*.png").Length == 1, 60);
		prizes.nextButton.OnButtonClick();
		Game.Until(() => Object.FindObjectOfType<PuzzlePrizeRewardChapter>() != null && prizes.shareButton.gameObject.activeSelf, 60);
		Assert.Equal("EXCLUSIVE REWARD 60", prizes.nameLabel.text);
		prizes.shareButton.OnButtonClick();
		Game.Until(() => System.IO.Directory.GetFiles(Game.Folder, "share-*.png").Length == 2, 60);
	}

	// A second tap on Next while the next prize is still on its way does not skip it (nor leave the level).
	[Fact]
	public void TappingNextTwiceShowsTheRewardCard()
	{
		prizes.nextButton.OnPointerClick(null);
		EngineHost.RunFrame();
		prizes.nextButton.OnPointerClick(null);
		Game.Until(() => Object.FindObjectOfType<PuzzlePrizeRewardChapter>() != null && prizes.shareButton.gameObject.activeSelf, 60);
		Assert.True(prizes.isEnabled);
	}
}

// Board rules on a live level (chapter 1, level 0): holes and a closed gate can't be walked; the switch linked to the gate
// opens it (as Drake's switch animation calls it) and closes it again.
public class BoardRuleTests
{
	[Fact]
	public void SwitchOpensAndClosesItsGate()
	{
		Game.OpenLevel(1, 0);
		PuzzleTile gate = PuzzleTilesManager.instance.GetTile(2, 1);
		Switch lever = (Switch)PuzzleTilesManager.instance.GetTile(1, 4).assignedEntity;
		Assert.False(PuzzleHelper.IsWalkable(PuzzleTilesManager.instance.GetTile(1, 1)));
		Assert.True(PuzzleHelper.IsWalkable(PuzzleTilesManager.instance.GetTile(2, 2)));
		Assert.False(PuzzleHelper.IsWalkable(gate));
		lever.Activate();
		Assert.True(PuzzleHelper.IsWalkable(gate));
		lever.Deactivate();
		Assert.False(PuzzleHelper.IsWalkable(gate));
	}
}

// Push and pull on chapter 0 level 3: Drake pushes the block onto the dock, which activates and raises the elevator, a round runs, and he pulls the
// block back a tile. The stand-in has no root motion, so each frame the test moves Drake and the block as the clip would and calls the
// push/pull state's callbacks; the release state then ends, as the controller's would.
public class PushPullTests
{
	[Fact]
	public void BlockPushedOntoTheDockRaisesTheElevatorThenIsPulledBack()
	{
		Game.OpenLevel(0, 3);
		PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
		PuzzleTilesManager tiles = PuzzleTilesManager.instance;
		Game.Until(() => tiles.input.canMove, 300);
		Player drake = PuzzleEntitiesManager.instance.player;
		drake.transform.position = tiles.GetPositionFromCoordinate(new PuzzleCoordinate(3, 4)); // where a walk there ends
		EngineHost.RunFrame();
		MovableBlocker block = (MovableBlocker)tiles.GetTile(3, 3).assignedItem;
		PuzzleEntity dock = tiles.GetTile(3, 2).assignedEntity, elevator = tiles.GetTile(0, 0).assignedEntity;

		block.OnTap(true);
		drake.Push(tiles.GetTile(3, 2), new List<PuzzleTile> { tiles.GetTile(3, 4), tiles.GetTile(3, 3) });
		Move(drake, block, Vector3.forward);
		Assert.Same(block, tiles.GetTile(3, 2).assignedItem);
		Assert.True(dock.data.isActive && elevator.data.isActive);
		Game.Until(() => tiles.input.canMove, 300);

		block.OnTap(true);
		drake.Pull(tiles.GetTile(3, 3), new List<PuzzleTile> { tiles.GetTile(3, 3), tiles.GetTile(3, 4) });
		Move(drake, block, Vector3.back);
		Assert.Same(block, tiles.GetTile(3, 3).assignedItem);
		Assert.False(dock.data.isActive || elevator.data.isActive);
		Game.Until(() => tiles.input.canMove, 300);
	}

	// Root motion of 0.25 a frame for Drake and the block until the push/pull state lets go, then the release state's exit.
	static void Move(Player drake, MovableBlocker block, Vector3 step)
	{
		DrakeAnimator rig = drake.animator;
		DrakePushPullBehaviour pushPull = rig.GetBehaviour<DrakePushPullBehaviour>();
		pushPull.OnStateMachineEnter(rig.animator, 0);
		for (int i = 0; i < 20 && rig.animator.GetBool(rig.Settings.grabbing); i++)
		{
			drake.transform.position += step * 0.25f;
			block.transform.position += step * 0.25f;
			EngineHost.RunFrame();
			pushPull.OnStateMove(rig.animator, default(AnimatorStateInfo), 0);
			pushPull.OnStateUpdate(rig.animator, default(AnimatorStateInfo), 0);
		}
		rig.GetBehaviour<DrakeReleaseBehaviour>().OnStateExit(rig.animator, default(AnimatorStateInfo), 0);
	}
}
