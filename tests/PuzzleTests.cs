using UnityEngine;
using Xunit;

// C1/C8/C9/C12 Puzzle scene: a level loads with Drake on the board, the revive snapshot restores the board, hints cost orbs.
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

	// C12: chapter 0 level 0 has an intro cutscene: its clip's events bring Drake in and hand the camera back, once.
	[Fact]
	public void IntroCutscenePlaysOnceThenTheLevelIsReady()
	{
		Game.Until(() => !PuzzleManager.instance.isPaused, 300);
		Assert.True(PuzzleEntitiesManager.instance.player.gameObject.activeSelf);
		Assert.False(LevelManager.CanPlayIntro());
	}

	// A7/C10: the back key pauses (time stops) and resumes; quitting, past the first-time flow, returns to the chapter's map.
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

	// C8: past the first-time flow, dying after four moves offers the revive, which costs one orb and takes a move back.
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

// B2/C10/C11/C13: past the level's help, winning the last tutorial level records it, completes the tutorial, shows its map-piece prize and leaves for
// chapter select.
public class TutorialWinTests
{
	[Fact]
	public void LastTutorialLevelWinShowsTheMapPieceThenChapterSelect()
	{
		Game.Fresh(true, true);
		LevelManager.SetCurrentLevel(LocalData.TutorialChapter.GetLevel(2));
		ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
		Game.Until(() => PuzzleManager.instance != null && PuzzleManager.instance.puzzleUI.helpDialog.isEnabled, 300);
		PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
		EngineHost.RunFrames(30);
		PuzzleManager.instance.LevelWin();
		PuzzlePrizeOverlay prizes = PuzzleManager.instance.puzzleUI.prizeOverlay;
		Game.Until(() => prizes.isEnabled && Object.FindObjectOfType<PuzzlePrizeMapPiece>() != null, 400);
		Assert.True(TutorialManager.IsCompleted());
		Assert.True(User.Instance.IsMapPieceUnlocked(LocalData.TutorialChapter.GetLevel(2).mapPiece));
		prizes.QuitPrizeOverlay();
		Game.Until(() => MainManager.instance != null && MainManager.instance.mainUI.chapterSelect.isEnabled, 300);
	}
}

// E1/C13: the last level of chapter 0 shows its artifact, then its chapter reward card; each is shared from the prize overlay as a picture.
public class PrizeShareTests
{
	[Fact]
	public void ArtifactAndRewardCardAreShared()
	{
		Game.Fresh(true, true);
		User.Instance.CompleteFTUE();
		LevelManager.SetCurrentLevel(Game.Level(0, 3));
		ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
		Game.Until(() => PuzzleManager.instance != null && PuzzleManager.instance.puzzleUI.helpDialog.isEnabled, 300);
		PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
		PuzzleManager.instance.LevelWin();
		PuzzlePrizeOverlay prizes = PuzzleManager.instance.puzzleUI.prizeOverlay;
		Game.Until(() => prizes.isEnabled && prizes.shareButton.gameObject.activeSelf, 400);
		Assert.Equal("Chapter 1 Artifact", prizes.nameLabel.text);
		prizes.shareButton.OnButtonClick();
		Game.Until(() => System.IO.Directory.GetFiles(Game.Folder, "share-*.png").Length == 1, 60);
		prizes.nextButton.OnButtonClick();
		Game.Until(() => Object.FindObjectOfType<PuzzlePrizeRewardChapter>() != null && prizes.shareButton.gameObject.activeSelf, 60);
		Assert.Equal("EXCLUSIVE REWARD 60", prizes.nameLabel.text);
		prizes.shareButton.OnButtonClick();
		Game.Until(() => System.IO.Directory.GetFiles(Game.Folder, "share-*.png").Length == 2, 60);
	}
}

// C2/C3 board rules on a live level (chapter 1, level 0): holes and a closed gate can't be walked; the switch linked to the gate
// opens it (as Drake's switch animation calls it) and closes it again.
public class BoardRuleTests
{
	[Fact]
	public void SwitchOpensAndClosesItsGate()
	{
		Game.Fresh(true, true);
		LevelManager.SetCurrentLevel(Game.Level(1, 0));
		ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
		Game.Until(() => PuzzleManager.instance != null && PuzzleManager.instance.puzzleUI.helpDialog.isEnabled, 300);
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
