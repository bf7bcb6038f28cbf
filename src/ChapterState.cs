/*
 * Holds one chapter's saved progress: owned map pieces keyed by piece index, a level state per
 * finished level and a viewed flag per cutscene level. The derived counts read the stored level
 * states, while IsUnlocked and IsComplete compare them against the static Chapter, which is looked
 * up through LocalData on every access.
 */
using System;
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Encapsulates information about a level chapter.
/// </summary>
[Serializable]
public class ChapterState {
    public int index;
    public int lastLevelPlayed;
    public bool artifactSeen;
    public Dictionary<int, MapPiece> pieces;
    public Dictionary<int, LevelState> levelStates;
    public Dictionary<int, bool> cutsceneStates;

    public ChapterState(int index) {
        this.index = index;
        this.pieces = new Dictionary<int, MapPiece>();
        this.artifactSeen = false;
        this.lastLevelPlayed = -1;
        this.levelStates = new Dictionary<int, LevelState>();
        this.cutsceneStates = new Dictionary<int, bool>();
    }

    public Chapter chapter { get { return LocalData.GetChapter(index); } }

    /// <summary>
    /// Unlocked once the owned piece count reaches the chapter's piece count; a chapter with zero
    /// pieces counts as unlocked from the start.
    /// </summary>
    public bool IsUnlocked { get { return pieces.Count >= chapter.PieceCount; } }

    public bool IsComplete { get { return CompletedLevels >= chapter.LevelCount; } }

    /// <summary>
    /// Every stored level state counts as completed, so creating one marks a level done and
    /// removing it undoes that.
    /// </summary>
    public int CompletedLevels { get { return levelStates.Count; } }

    public int OrbsCollected { get { return levelStates.Count(levelState => levelState.Value.orb); } }

    public int KeysEarned { get { return levelStates.Count(levelState => levelState.Value.isPerfect); } }

    public int TreasuresCollected { get { return levelStates.Count(levelState => levelState.Value.treasure); } }

    public int PieceCount { get { return pieces.Count; } }

    public LevelState GetLevelState(Level level) {
        return level ? GetLevelState(level.index) : null;
    }

    public LevelState GetLevelState(int index) {
        return levelStates.ContainsKey(index) ? levelStates[index] : null;
    }

    public bool HasLevelState(Level level) {
        return level ? HasLevelState(level.index) : false;
    }

    public bool HasLevelState(int index) {
        return levelStates.ContainsKey(index);
    }

    /// <summary>
    /// Replaces any existing state for the level; the same stats are passed for both stat arguments
    /// of the new state.
    /// </summary>
    public LevelState CreateLevelState(Level level, LevelState.Stat stats) {
        var levelState = new LevelState(index, level.index, stats, stats);
        levelStates[level.index] = levelState;

        return levelState;
    }

    public void RemoveLevelState(Level level) {
        if (level) {
            RemoveLevelState(level.index);
        }
    }

    public void RemoveLevelState(int index) {
        if (levelStates.ContainsKey(index)) {
            levelStates.Remove(index);
        }
    }

    public void ClearLevelStates() {
        levelStates.Clear();
    }

    public void ClearMapPieces() {
        pieces.Clear();
    }

    public bool HasMapPiece(MapPiece? mapPiece) {
        return mapPiece.HasValue ? HasMapPiece(mapPiece.Value.index) : false;
    }

    public bool HasMapPiece(int index) {
        return pieces.ContainsKey(index);
    }

    /// <summary>
    /// Keyed by piece index, so a piece already owned is ignored and a null piece does nothing.
    /// </summary>
    public void UnlockMapPiece(MapPiece? mapPiece) {
        if (mapPiece.HasValue) {
            if (!HasMapPiece(mapPiece.Value.index)) {
                pieces.Add(mapPiece.Value.index, mapPiece.Value);
            }
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name; each piece goes through UnlockMapPiece, so
    /// duplicates are skipped.
    /// </summary>
    public void UnlockMapPieces(IEnumerable<MapPiece> pieces) {
        foreach (var piece in pieces) {
            UnlockMapPiece(piece);
        }
    }

    /// <summary>
    /// A cutscene of another chapter always reads as not viewed, as does one never recorded here.
    /// </summary>
    public bool HasViewedCutscene(LevelCutscene cutscene) {
        if (cutscene && cutscene.chapter == index) {
            return cutsceneStates.ContainsKey(cutscene.level) ? cutsceneStates[cutscene.level] : false;
        }
        return false;
    }

    /// <summary>
    /// Writes for cutscenes of other chapters are dropped, so flags are keyed by level within this
    /// chapter only.
    /// </summary>
    public void SetViewedCutscene(LevelCutscene cutscene, bool viewed) {
        if (cutscene && cutscene.chapter == index) {
            cutsceneStates[cutscene.level] = viewed;
        }
    }

    public static implicit operator int(ChapterState chapterState) { return chapterState.index; }

    public static implicit operator bool(ChapterState chapterState) { return chapterState != null; }
}
