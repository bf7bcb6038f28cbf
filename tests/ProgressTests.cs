using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Win and record progress: User.GameComplete on a first clear, with the costumes' effects (Mocap +2 moves, Pirate +25% coins).
public class GameCompleteTests
{
	public GameCompleteTests() { Game.Fresh(true); }

	public static Player Drake()
	{
		GameObject go = new GameObject("Drake");
		go.SetActive(false);
		return go.AddComponent<Player>();
	}

	[Theory]
	[InlineData(Costume.Nate, 6, 1, 1100)]
	[InlineData(Costume.Nate, 7, 0, 1100)]
	[InlineData(Costume.Mocap, 8, 1, 1100)]
	[InlineData(Costume.Pirate, 6, 1, 1125)]
	public void FirstClearRecordsKeyCoinsAndMapPiece(Costume costume, int moves, int keys, int coins)
	{
		User user = User.Instance;
		user.SetCostume(costume);
		Level level = Game.Level(0, 0);
		LevelState state = user.GameComplete(level, moves, Drake());
		Assert.Equal(keys, user.keys);
		Assert.Equal(coins, user.coins);
		Assert.Equal(keys == 1, state.isPerfect);
		Assert.True(state.mapPiece);
		Assert.True(user.IsMapPieceUnlocked(level.mapPiece));
		Assert.Equal(0, user.GetChapterState(0).lastLevelPlayed);
	}

	[Fact]
	public void ReplayAddsOnlyTheMissingKey()
	{
		User user = User.Instance;
		Level level = Game.Level(0, 1);
		Assert.False(user.GameComplete(level, 20, Drake()).isPerfect);
		LevelState state = user.GameComplete(level, level.perfectMoves, Drake());
		Assert.True(state.isPerfect);
		Assert.True(state.DidChange(LevelState.Stat.Key));
		user.GameComplete(level, 1, Drake());
		Assert.Equal(1, user.keys);
		Assert.Equal(1100, user.coins);
	}

	[Fact]
	public void TutorialLevelGivesNoKeyNorCoins()
	{
		User user = User.Instance;
		Level level = LocalData.TutorialChapter.GetLevel(0);
		Assert.True(user.GameComplete(level, 1, Drake()).isPerfect);
		Assert.Equal(0, user.keys);
		Assert.Equal(ApplicationGlobals.USER_INITIAL_COINS, user.coins);
	}
}

// Choose a level: LevelSelectItem's lock rules (the first level is open, a level opens once the previous one has a state).
public class LevelSelectTests
{
	public LevelSelectTests() { Game.Fresh(true); }

	static LevelSelectItem.LevelItemStaus Status(Level level)
	{
		GameObject go = new GameObject("Level Select Item");
		go.SetActive(false);
		LevelSelectItem item = go.AddComponent<LevelSelectItem>();
		Wiring.Wire(item, new List<Component> { item }, 0);
		item.Initialize(level, User.Instance.GetLevelState(level));
		return item.status;
	}

	[Fact]
	public void LevelsUnlockInOrder()
	{
		User.Instance.chapterSelected = 0;
		Assert.Equal(LevelSelectItem.LevelItemStaus.Current, Status(Game.Level(0, 0)));
		Assert.Equal(LevelSelectItem.LevelItemStaus.Locked, Status(Game.Level(0, 1)));
		User.Instance.GetChapterState(0).CreateLevelState(Game.Level(0, 0), LevelState.Stat.Complete);
		Assert.Equal(LevelSelectItem.LevelItemStaus.Completed, Status(Game.Level(0, 0)));
		Assert.Equal(LevelSelectItem.LevelItemStaus.Current, Status(Game.Level(0, 1)));
		Assert.Equal(LevelSelectItem.LevelItemStaus.Locked, Status(Game.Level(0, 2)));
	}
}

// First-time flow: TutorialManager's scripted levels and completion flag, and User.CompleteFTUE.
public class TutorialTests
{
	public TutorialTests() { Game.Fresh(true); }

	[Fact]
	public void TutorialChapterIsScriptedAndCompletes()
	{
		TutorialManager.Initialize();
		LevelManager.SetCurrentLevel(LocalData.TutorialChapter.GetLevel(2));
		Assert.True(TutorialManager.HasTutorial());
		LevelManager.SetCurrentLevel(Game.Level(0, 0));
		Assert.False(TutorialManager.HasTutorial());
		Assert.False(TutorialManager.IsCompleted());
		TutorialManager.TutorialComplete();
		Assert.True(TutorialManager.IsCompleted());
		TutorialManager.ResetTutorial();
		Assert.False(TutorialManager.IsCompleted());
		User.Instance.CompleteFTUE();
		Game.ForgetUser();
		Assert.False(User.Instance.ftue);
	}
}

// Once the tutorial is won (its levels earn chapter 0's map pieces), home leads to chapter select, chapter 0 opens its map,
// and, past the first-time flow, tapping its current level starts it. Each first clear shows its map piece flying into the
// chapter's map; back on the map the replay counts its coins (and the key of level 1) into the header and opens the next level.
public class MapTests
{
	[Fact]
	public void HomeLeadsThroughChapterSelectToTheMap()
	{
		Game.Fresh(true, true);
		foreach (Level level in LocalData.TutorialChapter.levels) User.Instance.GameComplete(level, 1, GameCompleteTests.Drake());
		TutorialManager.TutorialComplete();
		User.Instance.CompleteFTUE();
		MainUI ui = MainManager.instance.mainUI;
		ui.home.puzzleButton.OnButtonClick();
		Game.Until(() => ui.chapterSelect.isEnabled, 90);
		ui.chapterSelect.OnSelectClick();
		Game.Until(() => ui.levelSelect.isEnabled, 30);
		Assert.Equal(0, User.Instance.chapterSelected);
		Assert.Equal(Game.Level(0, 0).chapter.LevelCount, Object.FindObjectsOfType<LevelSelectItem>().Length);
		for (int i = 0; i < 3; i++)
		{
			LevelSelectItem item = null;
			Game.Until(() => (item = System.Array.Find(Object.FindObjectsOfType<LevelSelectItem>(), t => t.level == Game.Level(0, i))) != null
				&& item.status == LevelSelectItem.LevelItemStaus.Current && !DialogueManager.instance.isPlaying, 400);
			item.OnPointerClick(null);
			Game.Until(() => PuzzleManager.instance != null, 200);
			Assert.Same(Game.Level(0, i), LevelManager.currentLevel);
			if (i == 2) break;
			PuzzleManager.instance.LevelWin();
			PuzzlePrizeOverlay prizes = PuzzleManager.instance.puzzleUI.prizeOverlay;
			Game.Until(() => prizes.isEnabled && Object.FindObjectOfType<PuzzlePrizeMapChapter>() != null, 400);
			Game.Until(() => Object.FindObjectOfType<PuzzlePrizeMapChapter>().transform.localScale.x > 0.6f, 200);
			prizes.nextButton.OnButtonClick();
			Game.Until(() => MainManager.instance != null && MainManager.instance.mainUI.levelSelect.isEnabled, 300);
		}
		HeaderScreen header = ApplicationManager.instance.ui.header;
		Assert.Equal("2 1200", header.keysLabel.text + " " + header.coinsLabel.text);
	}
}
