/*
 * Builds one read-only level record from a SimpleJSON node, filling absent keys with defaults and
 * turning string fields into enums through ToEnum, which logs and falls back on unknown names. The
 * exit-reward string may also yield a MapPiece. Neighbouring levels are reached through the owning
 * chapter by index, and the implicit bool conversion lets a Level reference serve as a null test.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class Level
{
    public readonly int index;
    public readonly string data;
    public readonly int perfectMoves;
    public readonly int coins;
    public readonly bool hasOrb;
    public readonly bool hasTreasure;
    public readonly World world;

    public readonly Chapter chapter;
    public readonly Level previousLevel;
    public readonly Vector2 position;
    public readonly TutorialType tutorialType;
    public readonly ExitReward exitReward;
    public readonly bool easyMode;

    /// <summary>
    /// Nullable so that having no map piece differs from having one with zero fields; only
    /// ParseExitReward sets it.
    /// </summary>
    private MapPiece? _mapPiece;

    public Level(JSONNode json, Chapter chapter, Level previousLevel, Vector2 position)
    {
        this.chapter = chapter;
        this.previousLevel = previousLevel;
        this.position = position;

        index = json["levelIndex"].AsInt;
        data = json["levelData"];
        world = json["world"] != null ? ToEnum(json["world"], World.Madagascar) : World.Madagascar;
        // Must come after the chapter assignment, since artifact rewards read chapter.index.
        exitReward = ParseExitReward(json["exitReward"], out _mapPiece);
        perfectMoves = json["perfectMoves"].AsInt;
        hasOrb = json["hasOrb"].AsBool;
        hasTreasure = json["hasTreasure"].AsBool;
        // An absent coins key gives 100, and an absent easyMode key gives true.
        coins = json["coins"] != null ? json["coins"].AsInt : 100;
        tutorialType = json["helpId"] != null ? ToEnum(json["helpId"], TutorialType.None) : TutorialType.None;
        easyMode = json["easyMode"] != null ? json["easyMode"].AsBool : true;
    }

    #region Properties

    /// <summary>
    /// Gives a MapPiece of zeros when there is none, so check HasMapPiece first.
    /// </summary>
    public MapPiece mapPiece { get { return _mapPiece.GetValueOrDefault(); } }
    public bool HasMapPiece { get { return _mapPiece.HasValue; } }
    public bool HasPreviousLevel { get { return (bool)previousLevel; } }
    /// <summary>
    /// Assumes consecutive level indices within a chapter, so the final level is the one whose
    /// index plus one the chapter lacks.
    /// </summary>
    public bool HasNextLevel { get { return chapter.HasLevel(index + 1); } }
    public Level NextLevel { get { return HasNextLevel ? chapter.GetLevel(index + 1) : null; } }
    public bool IsFinalLevel { get { return !HasNextLevel; } }

    #endregion Properties

    /// <summary>
    /// Example: MapPiece_2_Chapter3 splits into three parts and gives MapPiece(2, 3); MapPiece_2
    /// has two parts, so it logs and gives Gem, as does null or empty input. A non-numeric part
    /// makes Convert.ToInt16 throw.
    /// </summary>
    private ExitReward ParseExitReward(string json, out MapPiece? mapPiece)
    {
        mapPiece = null;

        if (!string.IsNullOrEmpty(json))
        {
            if (json.StartsWith("MapPiece"))
            {
                string[] split = json.Split('_');

                if (split.Length == 3)
                {
                    int pieceRewardIndex = Convert.ToInt16(split[1]);
                    int pieceChapterIndex = Convert.ToInt16(split[2].Replace("Chapter", string.Empty));

                    mapPiece = new MapPiece(pieceRewardIndex, pieceChapterIndex);
                    return ExitReward.MapPiece;
                }
                else
                {
                    Debug.LogWarning("MapPiece ExitReward is not correct format: " + json);
                    return ExitReward.Gem;
                }
            }

            if (json.StartsWith("Artifact"))
            {
                // Text after the prefix is ignored: chapter index 2 gives Artifact_2, and an index
                // with no member, such as 7, logs and gives Artifact_0.
                return ToEnum("Artifact_" + chapter.index, ExitReward.Artifact_0);
            }

            return ToEnum(json, ExitReward.Gem);
        }
            
        return ExitReward.Gem;
    }

    private static T ToEnum<T>(string value, T defaultValue)
    {
        // IsDefined matches names case-sensitively, so only exact member names reach Enum.Parse.
        if (Enum.IsDefined(typeof(T), value) == false)
        {
            Debug.LogWarning("Could not Parse Enum value " + value + " to " + typeof(T).Name);
            return defaultValue;
        }

        return (T)Enum.Parse(typeof(T), value, true);
    }

    public static implicit operator bool(Level level)
    {
        return level != null;
    }

    public enum ExitReward
    {
        None = 0,
        Gem = 1,
        SuperGem = 2,
        MapPiece = 3,
        Artifact_0 = 4,
        Artifact_1 = 5,
        Artifact_2 = 6,
        Artifact_3 = 7,
        Artifact_4 = 8,
        Artifact_5 = 9
    }

    public enum TutorialType
    {
        None = 0,
        DartTrap = 1,
        MovableBlocker = 2,
        SpikeTrap = 3,
        Elevator = 4,
        Gate = 5,
        PressurePad = 6,
        Switch = 7,
        Explosive = 8,
        Toggle = 9,
        RotatingDartTrap = 10,
        CarryingExplosive = 11,
        CarryingRock = 12,
        Gong = 13,
        Symbols = 14,
        Keys = 15,
        Orbs = 16,
        Treasure = 17,
        Spotlight = 18
    }
}
