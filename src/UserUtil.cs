/*
 * Static helpers that change the current user's chapter, level and card progress using the
 * catalogs in LocalData. Each helper saves the user when it finishes. The unlock helpers create
 * chapter states, unlock all map pieces and add a level state for each level. The lock helpers
 * clear those states again.
 */
using System.Collections.Generic;
using Malee.Hive;
using UnityEngine;

public static class UserUtil
{
	public static void UnlockAllLevels()
	{
		var chapters = LocalData.Chapters.Values;

		foreach (Chapter chapter in chapters)
		{
			ChapterState chapterState = User.Instance.CreateChapterState(chapter);
            chapterState.UnlockMapPieces(chapterState.chapter.pieces);

			foreach (Level level in chapter.levels)
			{
                chapterState.CreateLevelState(level, LevelState.Stat.None);
			}
		}

		User.Save();
	}

	/// <summary>
	/// The loop stops at Count - 1, so each chapter's last level is left locked; a chapter with one
	/// level gets no level states.
	/// </summary>
	public static void UnlockAllLevelsExceptLast()
	{
		var chapters = LocalData.Chapters.Values;

		foreach (Chapter chapter in chapters)
		{
			ChapterState chapterState = User.Instance.CreateChapterState(chapter);
            chapterState.UnlockMapPieces(chapterState.chapter.pieces);

			for (int i = 0; i < chapter.levels.Count - 1; i++)
			{
				chapterState.CreateLevelState(chapter.levels[i], LevelState.Stat.None);
			}
		}

		User.Save();
	}

	public static void UnlockLevels(Chapter chapter)
	{
		// Unlike the helpers above, this reads an existing chapter state instead of creating one.
		ChapterState chapterState = User.Instance.GetChapterState(chapter);
		chapterState.UnlockMapPieces(chapter.pieces);

		foreach (Level level in chapter.levels)
		{
			chapterState.CreateLevelState(level, LevelState.Stat.None);
		}

		User.Save();
	}

	public static void LockAllLevels()
	{
		User.Instance.ClearChapterStates();
		// Clearing the states also resets the selected chapter to 0.
		User.Instance.chapterSelected = 0;

		User.Save();
	}

	public static void LockLevels(Chapter chapter)
	{
		ChapterState chapterState = User.Instance.GetChapterState(chapter);
		chapterState.pieces.Clear();
		chapterState.ClearLevelStates();

		User.Save();
	}

	public static void unlockAllCards()
	{
		foreach (KeyValuePair<string, Card> cardData in LocalData.Cards)
		{
			CardState cstate = User.Instance.GetCardState(cardData.Value);

			// Adds a new state only for cards that have none, so existing card states are kept.
			if (!cstate)
			{
				User.Instance.cardStates.Add(cardData.Value.cardId, new CardState(cardData.Value.cardId));
			}
		}

		User.Save();
	}
}
