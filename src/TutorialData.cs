/// <summary>
/// Immutable pair of chapter and level indices, set once in the constructor and exposed read-only.
/// </summary>
public class TutorialData {

    private int _chapterIndex;
    private int _levelIndex;

    public TutorialData(int chapterIndex, int levelIndex) {
        _chapterIndex = chapterIndex;
        _levelIndex = levelIndex;
    }

    public int chapterIndex {
        get { return _chapterIndex; }
    }

    public int levelIndex {
        get { return _levelIndex; }
    }
}
