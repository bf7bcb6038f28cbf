using System.Collections.Generic;
using Calvano.Util;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Walks the player through the tutorial chapter step by step, gates input to the expected action, serves the
/// per-level help and keeps the completion flag in PlayerPrefs.
/// </summary>
public static class TutorialManager
{
	private const string COMPLETED_PREFS = "tutorialCompleted";

	private class TutorialStep
	{
		public readonly PuzzleTutorialScreen.TutorialGesture gesture;
		public readonly PuzzleCoordinate target;

		/// <summary>
		/// A Tap step waits for a tap on the target; any other gesture waits for Drake to walk to the target.
		/// </summary>
		public TutorialStep(PuzzleTutorialScreen.TutorialGesture gesture, PuzzleCoordinate target)
		{
			this.gesture = gesture;
			this.target = target;
		}
	}

	private static bool _initialized;
	private static List<TutorialData> _levels;
	private static List<TutorialStep> _steps;
	private static int _stepIndex;

	private static TutorialStep currentStep { get { return _steps != null && _stepIndex < _steps.Count ? _steps[_stepIndex] : null; } }

	#region Initialization Methods ************************************************************************************
	public static void Initialize()
	{
		if (!_initialized)
		{
			SetProperties();
		}
	}
	#endregion

	#region Tutorial Methods ******************************************************************************************
	public static bool HasTutorial()
	{
		Level level = LevelManager.currentLevel;
		return _initialized && !ApplicationGlobals.isLevelEditor && _levels.Exists(data => data.chapterIndex == level.chapter.index && data.levelIndex == level.index);
	}

	/// <summary>
	/// Scripts the board: walk over each token, then onto each pressure pad, then next to the exit, and tap it.
	/// </summary>
	public static void StartLevel()
	{
		_steps = new List<TutorialStep>();
		_stepIndex = 0;

		List<PuzzleTile> tiles = PuzzleTilesManager.instance.GetAllTiles();
		foreach (PuzzleTile tile in tiles.FindAll(item => item.data.HasToken()))
		{
			_steps.Add(new TutorialStep(PuzzleTutorialScreen.TutorialGesture.DragPath, tile.data.coordinate));
		}
		foreach (PuzzleTile tile in tiles.FindAll(item => item.data.type == PuzzleTileType.PressurePad))
		{
			_steps.Add(new TutorialStep(PuzzleTutorialScreen.TutorialGesture.DragPath, tile.data.coordinate));
		}

		PuzzleCoordinate exit = PuzzleEntitiesManager.instance.exit.assignedTile.data.coordinate;
		_steps.Add(new TutorialStep(PuzzleTutorialScreen.TutorialGesture.DragPath, exit));
		_steps.Add(new TutorialStep(PuzzleTutorialScreen.TutorialGesture.Tap, exit));
	}

	public static void EndLevel()
	{
		HideHints();
		_steps = null;
	}

	/// <summary>
	/// Skips the walk steps Drake has already done and shows the gesture and tile highlight of the next step.
	/// </summary>
	public static void ProcessTutorial()
	{
		if (_steps == null) return;

		Player player = PuzzleEntitiesManager.instance.player;
		PuzzleTile playerTile = PuzzleTilesManager.instance.GetTile(PuzzleTilesManager.instance.GetCoordinateFromPosition(player.transform.position));

		while (currentStep != null && currentStep.gesture != PuzzleTutorialScreen.TutorialGesture.Tap && IsReached(playerTile, currentStep.target))
		{
			_stepIndex++;
		}

		HideHints();

		TutorialStep step = currentStep;
		if (step == null || player.IsDead()) return;

		PuzzleTile tile = playerTile;
		List<PuzzleTile> path;
		if (step.gesture == PuzzleTutorialScreen.TutorialGesture.Tap)
		{
			tile = PuzzleTilesManager.instance.GetTile(step.target);
			path = new List<PuzzleTile> { tile };
		}
		else
		{
			path = FindPath(playerTile, step.target);
			if (path == null) return;
		}

		PuzzleManager.instance.puzzleUI.tutorial.ShowGesture(step.gesture, tile, path);
		PuzzleTilesManager.instance.animations.AnimateTutorialHighlight(tile, path);
	}

	public static void ExecuteTapInput(PuzzleEntity entity)
	{
		TutorialStep step = currentStep;
		if (step != null && step.gesture == PuzzleTutorialScreen.TutorialGesture.Tap && entity.assignedTile.data.coordinate == step.target)
		{
			_stepIndex++;
			ProcessTutorial();
		}
	}

	/// <summary>
	/// An explosive tap is passed on to the tutorial only while a step waits for a tap.
	/// </summary>
	public static bool CountTapExplosive()
	{
		return currentStep != null && currentStep.gesture == PuzzleTutorialScreen.TutorialGesture.Tap;
	}

	public static bool CanDrawPath()
	{
		return currentStep == null || currentStep.gesture != PuzzleTutorialScreen.TutorialGesture.Tap;
	}

	public static bool CanTap(PuzzleTile tile)
	{
		TutorialStep step = currentStep;
		return step == null || (step.gesture == PuzzleTutorialScreen.TutorialGesture.Tap && tile.data.coordinate == step.target);
	}

	/// <summary>
	/// True when the drawn path does not reach the step's target: the caller then blocks input, and the hint is
	/// shown again a second later with input unblocked.
	/// </summary>
	public static bool ExecuteInvalidMove(List<PuzzleTile> path)
	{
		TutorialStep step = currentStep;
		if (step == null || step.gesture == PuzzleTutorialScreen.TutorialGesture.Tap || path.Count < 2 || IsReached(path[path.Count - 1], step.target))
		{
			return false;
		}

		DOVirtual.DelayedCall(1f, OnInvalidMoveEnd);
		return true;
	}
	#endregion

	#region Help Methods **********************************************************************************************
	public static bool HasHelp()
	{
		return LevelManager.currentLevel.tutorialType != Level.TutorialType.None;
	}

	public static HelpData GetLevelHelp()
	{
		return GetHelp(LevelManager.currentLevel.tutorialType);
	}

	/// <summary>
	/// PressurePad gives the image "PressurePad" and the keys "help_pressurepad_title" and "help_pressurepad_description".
	/// </summary>
	public static HelpData GetHelp(Level.TutorialType type)
	{
		string key = "help_" + type.ToString().ToLower();
		return new HelpData(type.ToString(), Lingo.localization.Get(key + "_title"), Lingo.localization.Get(key + "_description"), type);
	}
	#endregion

	#region Completion Methods ****************************************************************************************
	public static bool IsCompleted()
	{
		return PlayerPrefsUtil.GetBoolFromInt(COMPLETED_PREFS, false);
	}

	public static void TutorialComplete()
	{
		PlayerPrefsUtil.SaveBoolFromInt(COMPLETED_PREFS, true);
		PlayerPrefs.Save();
	}

	public static void ResetTutorial()
	{
		PlayerPrefs.DeleteKey(COMPLETED_PREFS);
		PlayerPrefs.Save();
	}
	#endregion

	#region Private Methods *******************************************************************************************
	/// <summary>
	/// Every level of the tutorial chapter is scripted.
	/// </summary>
	private static void SetProperties()
	{
		_initialized = true;

		Chapter chapter = LocalData.TutorialChapter;
		_levels = new List<TutorialData>();
		for (int i = 0; i < chapter.LevelCount; i++)
		{
			_levels.Add(new TutorialData(chapter.index, i));
		}
	}

	/// <summary>
	/// A tile that can't be walked on (the exit) is reached from a tile next to it.
	/// </summary>
	private static bool IsReached(PuzzleTile tile, PuzzleCoordinate target)
	{
		PuzzleTile targetTile = PuzzleTilesManager.instance.GetTile(target);
		return tile.data.coordinate == target || (!PuzzleHelper.IsWalkable(targetTile) && tile.data.coordinate.IsAdjacent(target));
	}

	private static void HideHints()
	{
		PuzzleManager.instance.puzzleUI.tutorial.HideGesture();
		PuzzleTilesManager.instance.animations.StopTutorialHighlight();
	}

	private static void OnInvalidMoveEnd()
	{
		PuzzleTilesManager.instance.input.CanMove(true);
		ProcessTutorial();
	}

	/// <summary>
	/// Breadth-first over walkable tiles, so the hinted path is a shortest one; null when the target can't be reached.
	/// </summary>
	private static List<PuzzleTile> FindPath(PuzzleTile start, PuzzleCoordinate target)
	{
		Dictionary<PuzzleTile, PuzzleTile> from = new Dictionary<PuzzleTile, PuzzleTile> { { start, null } };
		Queue<PuzzleTile> open = new Queue<PuzzleTile>();
		open.Enqueue(start);

		while (open.Count > 0)
		{
			PuzzleTile tile = open.Dequeue();
			if (IsReached(tile, target))
			{
				List<PuzzleTile> path = new List<PuzzleTile>();
				for (; tile != null; tile = from[tile]) path.Insert(0, tile);
				return path;
			}

			foreach (PuzzleTile next in PuzzleTilesManager.instance.GetAdjacentTiles(tile.data.coordinate))
			{
				if (!from.ContainsKey(next) && PuzzleHelper.IsWalkable(next))
				{
					from[next] = tile;
					open.Enqueue(next);
				}
			}
		}

		return null;
	}
	#endregion
}
