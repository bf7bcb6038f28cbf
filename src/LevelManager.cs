/*
 * Holds the current puzzle level as static state and maps board dimensions to size categories.
 * Initialize runs SetProperties once; outside the level editor, that picks a level at a fixed
 * chapter and index through SetCurrentLevel. SetCurrentLevel, both SetEditorLevel overloads and
 * SetLevelSnapshot each replace the current level data. SaveSnapshot records the current board and
 * player into a snapshot, and SetLevelSnapshot builds level data from it, so it relies on an
 * earlier SaveSnapshot call. The size helpers all read the same width and height constants, so
 * lookup and construction agree on each category.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager
{
    /// <summary>
    /// All three categories share width 5 and differ only in height, from 6 to 8 rows.
    /// </summary>
    private const int SMALL_BOARD_WIDTH  = 5;
    private const int SMALL_BOARD_HEIGHT = 6;

    private const int MEDIUM_BOARD_WIDTH  = 5;
    private const int MEDIUM_BOARD_HEIGHT = 7;

    private const int LARGE_BOARD_WIDTH  = 5;
    private const int LARGE_BOARD_HEIGHT = 8;

    public static PuzzleSnapshot levelSnapshot { get { return _levelSnapshot; } }
    public static Level currentLevel { get { return _currentLevel; } }
    public static PuzzleLevelData currentLevelData { get { return _currentLevelData; } }

    public enum BoardSize
    {
        Small,
        Medium,
        Large,
        Tiny,
    }

    /// <summary>
    /// Guards SetProperties so that Initialize has an effect only on its first call.
    /// </summary>
    private static bool _initialized = false;

    private static PuzzleSnapshot _levelSnapshot;
    private static List<PuzzleLevelData> _levels;
    private static Level _currentLevel;
    private static PuzzleLevelData _currentLevelData;

    public static void Initialize() { if (!_initialized) SetProperties(); }
    
    public static void SetCurrentLevel(Level level)
    {
        _currentLevel = level;
        // Builds new level data from the level's data on every call, and replaces whatever data
        // was current before.
        _currentLevelData = new PuzzleLevelData(_currentLevel.data);

        UnityEngine.Debug.Log("Level Index: " + level.index);
    }
    
    public static void SetLevelSnapshot()
    {
        // Builds the current data from the snapshot that SaveSnapshot last filled, then prints the
        // board for debugging.
        _currentLevelData = new PuzzleLevelData(_levelSnapshot);
        _currentLevelData.board.DebugBoard();
    }
    
    public static void SetEditorLevel(string data)      { _currentLevelData = new PuzzleLevelData(data); }
	public static void SetEditorLevel(PuzzleLevelData data)     { _currentLevelData = data; }
    
    public static void SaveSnapshot()
    {
        // The snapshot is created on the first save and updated in place on later saves, so one
        // snapshot object is reused.
        if (_levelSnapshot == null) _levelSnapshot = new PuzzleSnapshot();
        // Needs both current level data and a player from PuzzleEntitiesManager.instance to be
        // set.
        _levelSnapshot.Update(_currentLevelData.board, PuzzleEntitiesManager.instance.player);
    }
    
    public static bool CanPlayIntro()
    {
        return CanPlayIntro( LocalData.GetCutscene(currentLevel) );
    }

    public static bool CanPlayIntro(LevelCutscene cutscene)
    {
        // A cutscene that compares equal to false means there is no intro to play.
        if (cutscene == false) return false;
        // The intro plays only while the user's state for the cutscene's chapter shows it as not
        // yet viewed.
        return (User.Instance.GetChapterState(cutscene.chapter).HasViewedCutscene(cutscene) == false);
    }

    public static BoardSize GetCurrentBoardSizeType()
    {
        return GetBoardSizeType(_currentLevelData);
    }
    
    /// <summary>
    /// Matches exact dimensions only. Size starts as Small, so a board that fits none of the three,
    /// such as 6 by 6, is reported as Small, and Tiny is never returned.
    /// </summary>
    public static BoardSize GetBoardSizeType(PuzzleLevelData level)
    {
        BoardSize size = BoardSize.Small;
        
        int width = level.board.boardWidth;
        int height = level.board.boardHeight;

        if (width == LevelManager.SMALL_BOARD_WIDTH && height == LevelManager.SMALL_BOARD_HEIGHT)
        {
            size = BoardSize.Small;
        }
        else if (width == LevelManager.MEDIUM_BOARD_WIDTH && height == LevelManager.MEDIUM_BOARD_HEIGHT)
        {
            size = BoardSize.Medium;
        }
        else if (width == LevelManager.LARGE_BOARD_WIDTH && height == LevelManager.LARGE_BOARD_HEIGHT)
        {
            size = BoardSize.Large;
        }

        return size;
    }

    /// <summary>
    /// Any value other than Small or Medium, including Tiny, gets the large dimensions. The array
    /// is indexed [row, column], so Medium gives bool[7, 5] with every cell false.
    /// </summary>
    public static bool[,] GetBoardSize(BoardSize size)
    {
        int width, height;

        if (size == BoardSize.Small)
        {
            width = LevelManager.SMALL_BOARD_WIDTH;
            height = LevelManager.SMALL_BOARD_HEIGHT;
        }
        else if (size == BoardSize.Medium)
        {
            width = LevelManager.MEDIUM_BOARD_WIDTH;
            height = LevelManager.MEDIUM_BOARD_HEIGHT;
        }
        else
        {
            width = LevelManager.LARGE_BOARD_WIDTH;
            height = LevelManager.LARGE_BOARD_HEIGHT;
        }

        bool[,] boardSize = new bool[height, width];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                boardSize[y, x] = false;
            }
        }

        return boardSize;
    }

    /// <summary>
    /// Same fallback as GetBoardSize: Tiny and Large both return the large width.
    /// </summary>
    public static int GetBoardWidth(BoardSize size)
    {
        int width;

        if (size == BoardSize.Small)
        {
            width = LevelManager.SMALL_BOARD_WIDTH;
        }
        else if (size == BoardSize.Medium)
        {
            width = LevelManager.MEDIUM_BOARD_WIDTH;
        }
        else
        {
            width = LevelManager.LARGE_BOARD_WIDTH;
        }

        return width;
    }

    /// <summary>
    /// Tiny falls through to the large height of 8.
    /// </summary>
    public static int GetBoardHeight(BoardSize size)
    {
        int height;

        if (size == BoardSize.Small)
        {
            height = LevelManager.SMALL_BOARD_HEIGHT;
        }
        else if (size == BoardSize.Medium)
        {
            height = LevelManager.MEDIUM_BOARD_HEIGHT;
        }
        else
        {
            height = LevelManager.LARGE_BOARD_HEIGHT;
        }

        return height;
    }

    public static World GetWorld()
    {
        // In the level editor the world comes from ApplicationGlobals; otherwise currentLevel must
        // already be set.
        return ApplicationGlobals.isLevelEditor ? ApplicationGlobals.levelEditorWorld : currentLevel.world;
    }

    #region World Setup

    /// <summary>
    /// Sets up the initial level.
    /// </summary>
    private static void SetProperties()
    {
        // The flag is set before the lookup, so later Initialize calls do nothing even when no
        // level is chosen here.
        _initialized = true;

        Chapter chapter = LocalData.Chapters[5];
        // No current level is chosen here in the level editor or when the chapter has no levels.
        if (!ApplicationGlobals.isLevelEditor && chapter.LevelCount > 0)
        {
            SetCurrentLevel(chapter.GetLevel(3));
        }
    }
            
    #endregion
    
}
