/*
 * Loads the location asset that matches the current world and builds the decals for the current
 * level. SetProperties loads the location, so it is set before SetupLevel runs. SetupLevel reads
 * LevelManager's current level and board and PuzzleEnvironmentManager's environment, so those must
 * be ready first. UnloadAssets drops the location reference but keeps the decals.
 */
using UnityEngine;

public class PuzzleLocationsManager : Singleton<PuzzleLocationsManager>
{
    public enum Location
    {
        Scotland, Island, Madagascar, Cave
    }

    #region Instance Variables
    private PuzzleLocation _currentLocation;
    private PuzzleLevelDecals _decals;
    #endregion

    #region Public Properties
    public static PuzzleLocationsManager instance { get { return _instance; } }
    public PuzzleLocation currentLocation { get { return _currentLocation; } }
    public PuzzleLevelDecals decals { get { return _decals; } }
    #endregion

    #region Public Methods
    public void SetupLevel()
    {
        // The decals are rebuilt on each call, and the old instance is replaced rather than
        // reused.
        _decals = new PuzzleLevelDecals(LevelManager.currentLevel, LevelManager.currentLevelData.board, PuzzleEnvironmentManager.instance.environment);
    }

    public void UnloadAssets()
    {
        _currentLocation = null;
    }
    #endregion

    #region Unity Life Cycle
    protected override void SetProperties()
    {
        LoadData();
    }
    #endregion

    #region Private Methods
    private void LoadData()
    {
        // Maps each world to the name of a Resources asset. The two dark worlds have their own
        // location assets, separate from their base worlds.
        var loadedLocation = string.Empty;
        switch (LevelManager.GetWorld())
        {
           case World.Madagascar:
                loadedLocation = "Location Madagascar";
                break;
            case World.Scotland:
                loadedLocation = "Location Scotland";
                break;
            case World.Island:
                loadedLocation = "Location Island";
                break;
            case World.Cave:
                loadedLocation = "Location Cave";
                break;
            case World.MadagascarDark:
                loadedLocation = "Location Madagascar Dark";
                break;
            case World.IslandDark:
                loadedLocation = "Location Island Dark";
                break;
        }
        var puzzleLocations = Resources.Load<PuzzleLocations>(loadedLocation);
        // The location used by the level comes from GetLocation on the loaded asset, not from the
        // asset itself.
        _currentLocation = puzzleLocations.GetLocation();
    }
    #endregion
}
