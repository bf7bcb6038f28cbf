/*
 * Builds a read-only chapter model from a JSON array whose first element is a header and whose
 * other elements each describe one level. The constructor creates the map pieces, asks the chapter
 * map for level positions, links each level to the one before it, counts treasures and turns an
 * optional comma list into a cost curve. GetCost then scales the header cost by that curve
 * according to how many pieces remain.
 */
using System;
using UnityEngine;

using SimpleJSON;
using System.Collections.Generic;
using Malee.Hive.Linq;

public class Chapter {

    public readonly int index;
    public readonly bool available;
    public readonly string name;
    public readonly MapPiece[] pieces;
    public readonly AnimationCurve costCurve;
    public readonly List<Level> levels;
    private int cost;
	private Dictionary<int, Level> levelDictionary;

    public Chapter(JSONArray json) {
        JSONNode header = json[0];

        index = header["chapterIndex"].AsInt;
        name = header["chapterName"];
        cost = header["chapterCost"].AsInt;
        available = header["chapterAvailable"].AsBool;
        // Without a curve in the header, the flat zero line makes GetCost return 0 for every piece
        // count.
        costCurve = header["chapterCostCurve"] != null ? ParseCostCurve(header["chapterCostCurve"]) : AnimationCurve.Linear(0, 0, 1, 0);

        int pieceCount = header["chapterPieces"].AsInt;
        pieces = new MapPiece[pieceCount];
        for (int i = 0; i < pieceCount; i++) {
            pieces[i] = new MapPiece(i, index);
        }

        // When no map is found, non-tutorial levels are spaced 300 units apart downward from the
        // start position.
        ChapterMap chapterMap = LocalData.GetChapterMap(index);
        levelDictionary = new Dictionary<int, Level>();
        Vector2 previousPosition = new Vector2(750, 1200);
        TotalTreasureCount = 0;
        // Array element i is stored under key i - 1, so keys start at 0 and each level gets the
        // one under the previous key as its predecessor; IsTutorial reads index, which is why
        // index is assigned before this loop.
        for (int i = 1; i < json.Count; i++) {
            // Tutorial chapters have a negative index and never move the position, so every
            // tutorial level is placed at (750, 1200).
            if (!IsTutorial) {
                // The map's position for this level wins when the map exists and has a transform
                // for it; otherwise the position drops 300 units below the previous one, e.g.
                // (750, 1200) then (750, 900).
                previousPosition = chapterMap ? chapterMap.GetLevelPosition(i - 1) ?? (previousPosition + Vector2.down * 300) : previousPosition + Vector2.down * 300;
            }
            Level level = new Level(json[i], this, i > 1 ? levelDictionary[i - 2] : null, previousPosition);
            levelDictionary[i - 1] = level;

            if (level.hasTreasure) {
                TotalTreasureCount++;
            }
        }
        levels = new List<Level>(levelDictionary.Values);
        // Dictionary value order is not guaranteed, so the list is sorted by each level's own
        // index.
        levels.Sort((t1, t2) => t1.index.CompareTo(t2.index));
    }

    public int PieceCount { get { return pieces.Length; } }

    public int LevelCount { get { return levels.Count; } }

    public bool IsTutorial { get { return index < 0; } }

    public int TotalTreasureCount { get; private set; }

    public int GetCost(int remaningPieces) {
        // InverseLerp clamps to 0..1, e.g. 10 pieces with 4 remaining gives 0.4; the curve is
        // sampled there and multiplied by the header cost before rounding.
        float scale = Mathf.InverseLerp(0, PieceCount, remaningPieces);
        return Mathf.RoundToInt(costCurve.Evaluate(scale) * cost);
    }

    public bool HasLevel(int index) {
        return levelDictionary.ContainsKey(index);
    }

    public Level GetLevel(int index) {
        if (levelDictionary.ContainsKey(index)) return levelDictionary[index];

        throw new System.ArgumentException("Level " + index + " does not exist");
    }

    public MapPiece? GetMapPiece(int index) {
        if (index >= 0 && index < pieces.Length) return pieces[index];

        return null;
    }

    private AnimationCurve ParseCostCurve(string json) {
        if (!string.IsNullOrEmpty(json)) {
            // Each value becomes a key at time (i + 1) / n after a leading key at (0, 0) left by
            // the default Keyframe, e.g. "1,0.5" gives keys (0, 0), (0.5, 1) and (1, 0.5).
            var strings = json.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
            var keyframes = new Keyframe[strings.Length + 1];
            for (int i = 0; i < strings.Length; i++) {
                var value = Convert.ToSingle(strings[i]);
                var scale = Mathf.InverseLerp(0, strings.Length, i + 1);
                keyframes[i + 1] = new Keyframe(scale, value);
            }

            // Keyframe is a struct, so each one is copied, given straight-line tangents toward its
            // neighbours and written back; for "1,0.5" the middle key gets in-tangent 2 and
            // out-tangent -1.
            for (int i = 0; i < keyframes.Length; i++) {
                Keyframe frame = keyframes[i];
                frame.tangentMode = 2;
                if (i > 0) frame.inTangent = CalculateLinearTangent(keyframes, i, i - 1);
                if (i < keyframes.Length - 1) frame.outTangent = CalculateLinearTangent(keyframes, i, i + 1);
                keyframes[i] = frame;
            }

            return new AnimationCurve(keyframes);
        }

        return AnimationCurve.Linear(0, 0, 1, 0);
    }

    private static float CalculateLinearTangent(Keyframe[] keys, int index, int toIndex) {
        // Slope between two keys; key times strictly increase, so the divisor is never zero.
        return (keys[index].value - keys[toIndex].value) / (keys[index].time - keys[toIndex].time);
    }


    /// <summary>
    /// Lets a chapter be passed where its index is expected.
    /// </summary>
    public static implicit operator int(Chapter chapter) { return chapter.index; }

    /// <summary>
    /// Lets callers test a chapter reference with if (chapter).
    /// </summary>
    public static implicit operator bool(Chapter chapter) { return chapter != null; }
}
