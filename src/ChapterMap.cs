/*
 * Scene component that supplies a chapter's map sprites and the transforms marking where each
 * level sits.
 */
using UnityEngine;

public class ChapterMap : MonoBehaviour {
    public Sprite[] pieces;
    public Transform[] levelPositions;

    public int mapHeight = 8000;

    [System.NonSerialized]
    private MapIllustrationItem[] _illustrations;
    /// <summary>
    /// The child search, inactive children included, runs on first access and is cached afterwards.
    /// </summary>
    public MapIllustrationItem[] illustrations {
        get {
            if (_illustrations == null) {
                _illustrations = GetComponentsInChildren<MapIllustrationItem>(true);
            }
            return _illustrations;
        }
    }

    /// <summary>
    /// Null outside the array lets Chapter fall back to spacing levels itself.
    /// </summary>
    public Vector2? GetLevelPosition(int index) {
        if (index >= 0 && index < levelPositions.Length) return levelPositions[index].position;

        return null;
    }
}
