/*
 * Serializable progress record for one level, keyed by chapter and level index, with its results
 * packed into Stat bit flags. stats is saved, while changes is NonSerialized, holds flags reported
 * as changed and is reset by ClearChanges.
 */
using System;

[Serializable]
public class LevelState
{
    #region Variables

    public int index;
    public int chapterIndex;
    public Stat stats;
    [NonSerialized]
    public Stat changes;

    #endregion Variables

    public LevelState(int chapterIndex, int index, Stat stats, Stat changes)
    {
        this.index = index;
        this.chapterIndex = chapterIndex;
        this.stats = stats;
        this.changes = changes;
    }

    public void ClearChanges()
    {
        changes = Stat.None;
    }

    public bool DidChange(Stat values)
    {
        // True if any requested flag changed; DidChange(Stat.Orb | Stat.Treasure) is true when
        // either one did.
        return (changes & values) != 0;
    }

    public Chapter chapter
    {
        // An unknown chapter index resolves to the tutorial chapter through LocalData.GetChapter.
        get { return LocalData.GetChapter(chapterIndex); }
    }

    public Level level
    {
        get { return chapter.GetLevel(index); }
    }

    public bool isPerfect
    {
        // Perfect means the Key flag is set; stats of 6 (Key | Complete) give true here and false
        // for orb.
        get { return (stats & Stat.Key) != 0; }
    }

    public bool orb
    {
        get { return (stats & Stat.Orb) != 0; }
    }

    public bool treasure
    {
        get { return (stats & Stat.Treasure) != 0; }
    }

    public bool mapPiece
    {
        get { return (stats & Stat.MapPiece) != 0; }
    }

    public bool revealed
    {
        get { return (stats & Stat.Revealed) != 0; }
    }

    public override string ToString()
    {
        return "Level State " + index;
    }

    public static implicit operator int(LevelState levelState)
    {
        return levelState.index;
    }

    public static implicit operator bool(LevelState levelState)
    {
        return levelState != null;
    }

    [Flags]
    public enum Stat
    {
        None = 0,
        Treasure = 1,
        Key = 2,
        Complete = 4,
        Orb = 8,
        MapPiece = 16,
        Revealed = 32
    }
}
