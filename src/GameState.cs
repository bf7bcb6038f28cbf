/*
 * Tracks the current level and, per puzzle coordinate, which kinds of object have been revealed
 * there; Clear resets both so the instance can be reused.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Malee.Hive.Linq;

/// <summary>
/// Encapsulates information about the state of the game at any point in time.
/// </summary>
public class GameState {

    public Level level;
    public Dictionary<PuzzleCoordinate, List<RevealedType>> revealedObjects { get; private set; }

    public GameState() {
        revealedObjects = new Dictionary<PuzzleCoordinate, List<RevealedType>>();
    }

    public void Clear() {
        level = null;
        revealedObjects.Clear();
    }

    public void AddRevealed(PuzzleCoordinate coordinate, RevealedType type) {
        // The same type is stored at most once per coordinate.
        List<RevealedType> types = GetRevealed(coordinate);
        if (!types.Contains(type)) {
            types.Add(type);
        }
    }

    public List<RevealedType> GetRevealed(PuzzleCoordinate coordinate) {
        List<RevealedType> types;
        // Reading an unseen coordinate adds an empty list for it, so callers can add to the
        // returned list directly.
        if (!revealedObjects.TryGetValue(coordinate, out types)) {
            revealedObjects.Add(coordinate, types = new List<RevealedType>());
        }
        return types;
    }


    public List<PuzzleCoordinate> GetRevealedCoords(RevealedType type) {
        // Returns keys whose lists hold the type; coordinates added by plain reads have empty
        // lists and are skipped.
        return revealedObjects.Keys.Where(coord => revealedObjects[coord].Contains(type));
    }

    /// <summary>
    /// Indicates whether this instance is valid.
    /// </summary>
    public static implicit operator bool(GameState state) { return state != null; }

    public enum RevealedType {
        Symbol,
        Gold
    }
}
