/*
 * Tracks the objects placed in the current puzzle level: entities, items, floating tokens,
 * spotlights, the player and the exit. It spawns them from PuzzleManager's pool at positions that
 * PuzzleTilesManager computes from tile coordinates. Entity, item and spotlight prefabs come from
 * the current location's category for the data's type, while the player prefab is loaded from
 * Resources by costume path. Symbol types go to triggers and their linked machines through a
 * running counter, and the resulting links can later be revealed all at once or restored from the
 * saved game state. The lists are created in SetProperties, and UnloadAssets sets the entity list
 * back to null.
 */
using Malee.Hive;
using Malee.Hive.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleEntitiesManager : Singleton<PuzzleEntitiesManager>
{
    /// <summary>
    /// Next symbol type that SpawnSymbols hands out. Types are given only while this is below 6, so
    /// types 0 to 5 are used.
    /// </summary>
    int _nextSymbol;

    List<PuzzleEntity> _entities;
    /// <summary>
    /// Kept apart from _entities. GetEntity searches both lists, but the symbol, exit-gold and
    /// unload methods look only at _entities.
    /// </summary>
    List<PuzzleEntity> _items;
    List<FloatingToken> _token;
    List<Spotlight> _spotlights;
    List<PuzzleSymbol.Link> _symbolLinks;
    Player _player;
    Exit _exit;

    #region Properties

    /// <summary>
    /// Hides the inherited accessor with 'new' and returns the base class's _instance field typed
    /// as this class.
    /// </summary>
    public new static PuzzleEntitiesManager instance
    {
        get { return _instance; }
    }

    public Player player
    {
        get { return _player; }
    }

    public Exit exit
    {
        get { return _exit; }
    }

    public List<Spotlight> spotlights
    {
        get { return _spotlights; }
    }

    public List<PuzzleSymbol.Link> symbolLinks
    {
        get { return _symbolLinks; }
    }

    #endregion Properties

    #region Init

    /// <summary>
    /// Resets the symbol counter and creates empty lists. _player and _exit are not cleared here,
    /// so they keep any earlier values.
    /// </summary>
    protected override void SetProperties()
    {
        _nextSymbol = 0;
        _entities = new List<PuzzleEntity>();
        _items = new List<PuzzleEntity>();
        _token = new List<FloatingToken>();
        _spotlights = new List<Spotlight>();
        _symbolLinks = new List<PuzzleSymbol.Link>();
    }

    #endregion Init

    #region Entities

    /// <summary>
    /// Returns null and spawns nothing when the location has no category or prefab for the data
    /// type, so callers must handle null. Each spawned object is parented under this manager's
    /// transform.
    /// </summary>
    public PuzzleEntity SpawnEntity(PuzzleEntityData data, PuzzleTile tile)
    {
        PuzzleEntity entity = null;

        Vector3 position;
        PuzzleLocationCategory category = PuzzleLocationsManager.instance.currentLocation.GetCategory(data.type);
        if ((category != null) && (category.prefab != null))
        {
            position = PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate);

            entity = PuzzleManager.instance.pool.Spawn(category.prefab, position, Quaternion.identity, transform)
                                                .GetComponent<PuzzleEntity>();
            entity.Initialize(data, tile);
            _entities.Add(entity);
            // The cast gives null if the prefab's PuzzleEntity is not an Exit. A later Exit spawn
            // replaces the earlier one.
            if (data.type == PuzzleTileType.Exit)
            {
                _exit = entity as Exit;
            }
        }

        return entity;
    }

    /// <summary>
    /// Uses the same prefab lookup as SpawnEntity, but the result goes to _items and never sets
    /// _exit.
    /// </summary>
    public PuzzleEntity SpawnItem(PuzzleEntityData data, PuzzleTile tile)
    {
        PuzzleEntity entity = null;

        Vector3 position;
        PuzzleLocationCategory category = PuzzleLocationsManager.instance.currentLocation.GetCategory(data.type);
        if ((category != null) && (category.prefab != null))
        {
            position = PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate);

            entity = PuzzleManager.instance.pool.Spawn(category.prefab, position, Quaternion.identity, transform)
                                                .GetComponent<PuzzleEntity>();

            entity.Initialize(data, tile);
            _items.Add(entity);
        }

        return entity;
    }

    public void SpawnPlayer(PuzzleCoordinate coordinate)
    {
        string path = CostumesManager.GetCostumePath(true);
        GameObject prefab = Resources.Load<GameObject>(path);
        // The player is spawned turned 180 degrees about the Y axis.
        _player = PuzzleManager.instance.pool.Spawn(prefab.transform,
                                                    PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate),
                                                    Quaternion.Euler(new Vector3(0, 180, 0)), transform)
                                             .GetComponent<Player>();
        _player.Initialize();
        // When the intro cannot play, the player is shown and enters the level at once. Otherwise
        // it starts inactive.
        if (LevelManager.CanPlayIntro() == false)
        {
            _player.gameObject.SetActive(true);
            _player.EnterLevel(false);
        }
        else
        {
            _player.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// _player is not cleared, so the player property still returns the despawned object.
    /// </summary>
    public void DespawnPlayer()
    {
        if (_player != null)
        {
            PuzzleManager.instance.pool.Despawn(_player.transform);
        }
    }

    public void SpawnToken(PuzzleCoordinate coordinate, int tokenID = 1, LevelState levelState = null)
    {
        string type;
        bool enable = true;
        // A tokenID of 1 means treasure, and any other value means an orb. A treasure is skipped
        // when levelState says it is already taken. An orb is skipped outside the level editor
        // when the user's orb state for the current level is true. For example, tokenID 2 in play
        // with orb state true spawns nothing, so GetToken later returns null for that coordinate.
        if (tokenID == 1)
        {
            type = "Floating Treasure";
            if (levelState != null)
            {
                enable = !levelState.treasure;
            }
        }
        else
        {
            type = "Floating Orb";
            if (ApplicationGlobals.isLevelEditor == false)
            {
                enable = !User.Instance.GetOrbState(LevelManager.currentLevel);
            }
        }
        if (enable)
        {
            // Tokens are spawned by pool name rather than by prefab.
            FloatingToken token =
                PuzzleManager.instance.pool.Spawn(type, PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate),
                                                  Quaternion.identity, transform)
                             .GetComponent<FloatingToken>();
            token.Initialize(coordinate);
            _token.Add(token);
        }
    }

    public void SpawnSpotlight(PuzzlePieceData pieceData, PuzzleCoordinate coordinate)
    {
        // Builds new piece data of type Spotlight that copies the spotlight fields of pieceData
        // but takes the given coordinate. The active flag is copied onto the entity data.
        PuzzlePieceData data = new PuzzlePieceData(PuzzleTileType.Spotlight);
        data.SetSpotlight(pieceData.spotlight);
        data.SetSpotlightId(pieceData.spotlightId);
        data.SetSpotlightRotation(pieceData.spotlightRotation);
        data.SetCoordinate(coordinate);

        PuzzleEntityData entityData = new PuzzleEntityData(data);
        entityData.SetActive(pieceData.isActive);

        Vector3 position;
        PuzzleLocationCategory category = PuzzleLocationsManager.instance.currentLocation.GetCategory(entityData.type);
        if ((category != null) && (category.prefab != null))
        {
            position = PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate);
            Spotlight spotlight = PuzzleManager.instance.pool.Spawn(category.prefab,
                                                                    position, Quaternion.identity, transform)
                                               .GetComponent<Spotlight>();
            // Initialized with no tile. Spotlights live only in _spotlights, so GetEntity never
            // finds them.
            spotlight.Initialize(entityData, null);
            _spotlights.Add(spotlight);
        }
    }

    /// <summary>
    /// Does a linear search of entities first, then items, and returns the first match on data.id.
    /// With duplicate ids, the earliest one in _entities wins.
    /// </summary>
    public PuzzleEntity GetEntity(int id)
    {
        PuzzleEntity entity = null;
        foreach (PuzzleEntity e in _entities)
        {
            if (e.data.id == id)
            {
                entity = e;
                break;
            }
        }

        if (entity == null)
        {
            foreach (PuzzleEntity i in _items)
            {
                if (i.data.id == id)
                {
                    entity = i;
                    break;
                }
            }
        }

        return entity;
    }

    public void RemoveEntity(PuzzleEntity entity)
    {
        // The entity leaves the turn order before it is dropped from tracking and removed.
        if (entity is ITurnEntity)
        {
            PuzzleTurnManager.instance.RemoveEntityTurn(entity as ITurnEntity);
        }
        _entities.Remove(entity);

        entity.Remove();
    }

    public void RemoveItem(PuzzleEntity item)
    {
        _items.Remove(item);

        item.Remove();
    }

    public FloatingToken GetToken(PuzzleCoordinate coordinate)
    {
        FloatingToken token = null;
        foreach (FloatingToken t in _token)
        {
            if (t.coordinate == coordinate)
            {
                token = t;
                break;
            }
        }

        return token;
    }

    /// <summary>
    /// With despawn false, the token only stops being tracked and stays in the scene.
    /// </summary>
    public void RemoveToken(FloatingToken token, bool despawn)
    {
        _token.Remove(token);
        if (despawn)
        {
            token.Remove();
        }
    }

    /// <summary>
    /// Force re-shows links that are already visible. Exit gold is switched off on every trigger
    /// either way.
    /// </summary>
    public void ShowAllSymbols(bool force = false)
    {
        foreach (PuzzleSymbol.Link link in _symbolLinks)
        {
            if ((link.isVisible == false) || force)
            {
                link.Show(PuzzleSymbol.RevealType.FromHint);
            }
        }
        BaseTrigger trigger;
        foreach (PuzzleEntity entity in _entities)
        {
            trigger = entity as BaseTrigger;
            if (trigger != null)
            {
                trigger.ShowExitGold(false);
            }
        }
    }

    public void RestoreSymbols()
    {
        GameState state = User.Instance.gameState;
        // Does nothing without a game state or a list of revealed objects.
        if (state && (state.revealedObjects != null))
        {
            List<PuzzleCoordinate> symbols = state.GetRevealedCoords(GameState.RevealedType.Symbol);
            foreach (PuzzleCoordinate symbolCoord in symbols)
            {
                PuzzleSymbol.Link link = _symbolLinks.FirstOrDefault(t => t.coordinate.Equals(symbolCoord));
                if (link)
                {
                    bool show = true;
                    // FirstOrDefault takes the first entity on that tile. If that entity is not a
                    // Toggle, the cast is null and the symbol is still shown. A Toggle with state
                    // 1 hides it.
                    Toggle toggle = _entities.FirstOrDefault(t => t.assignedTile.data.coordinate.Equals(symbolCoord))
                    as Toggle;
                    if (toggle != null && toggle.data.state == 1)
                    {
                        show = false;
                    }
                    if (show)
                    {
                        link.Show(PuzzleSymbol.RevealType.Restore);
                    }
                }
            }

            // Switches exit gold on for triggers sitting at saved Gold coordinates.
            List<PuzzleCoordinate> exits = state.GetRevealedCoords(GameState.RevealedType.Gold);
            foreach (PuzzleCoordinate exitCoord in exits)
            {
                BaseTrigger trigger = _entities.FirstOrDefault(t => t.assignedTile.data.coordinate.Equals(exitCoord)) as BaseTrigger;
                if (trigger)
                {
                    trigger.ShowExitGold(true);
                }
            }
        }
    }

    public void SpawnSymbols(BaseTrigger trigger)
    {
        // Dock and SpotlightDock triggers never get symbols.
        if ((trigger.data.type != PuzzleTileType.Dock) &&
            (trigger.data.type != PuzzleTileType.SpotlightDock))
        {
            if (_nextSymbol < 6)
            {
                int links = 0;
                int nextSymbol = _nextSymbol;

                for (int i = 0; i < trigger.data.linkedMachines.Count; i++)
                {
                    BaseMachine machine = trigger.data.linkedMachines[i];
                    if (machine.data.type != PuzzleTileType.Exit)
                    {
                        // A machine gets a symbol only when no other trigger links to it. Its
                        // symbol uses the trigger model's rotation. links counts every non-Exit
                        // machine, including shared ones. Example: if machine A links only to this
                        // trigger and machine B also links to trigger T2, A gets type n, B gets
                        // none, the trigger gets n, and the counter becomes n+1.
                        int count = machine.data.linkedTriggers.Count(t => t != trigger);
                        if (count <= 0)
                        {
                            machine.SetSymbols(CreateSymbolLink(machine, nextSymbol, trigger.assetModel.rotation));
                        }
                        links++;
                    }
                }

                if (links >= 1)
                {
                    trigger.SetSymbols(CreateSymbolLink(trigger, nextSymbol, Quaternion.identity));
                }

                // The counter advances even when links is 0, so a trigger linked only to Exit
                // machines still uses up a symbol type.
                _nextSymbol++;
            }
            else
            {
                Debug.LogWarning("Maximum Symbols Reached");
            }
        }
    }

    /// <summary>
    /// Returns null when the entity has no assigned tile. Throws ArgumentNullException when the
    /// model has no symbol containers. Each link is added to _symbolLinks so the show and restore
    /// methods can reach it.
    /// </summary>
    PuzzleSymbol.Link CreateSymbolLink(PuzzleEntity entity, int type, Quaternion rotation)
    {
        AssetModelDefinition model = entity.assetDefinition;
        if (entity.assignedTile)
        {
            PuzzleCoordinate coord = entity.assignedTile.data.coordinate;

            if (model.symbols.Length <= 0)
            {
                throw new System.ArgumentNullException(model + " Contains no symbol containers!");
            }

            PuzzleSymbol.Link link = new PuzzleSymbol.Link(model, type, coord, rotation);
            _symbolLinks.Add(link);

            return link;
        }

        return null;
    }

    #endregion Entities

    #region Helpers

    /// <summary>
    /// Returns true as soon as any trigger in _entities has a symbol link that is not yet visible.
    /// </summary>
    public bool HasSymbolsToShow()
    {
        bool valid = false;
        BaseTrigger trigger;

        foreach (PuzzleEntity entity in _entities)
        {
            trigger = entity as BaseTrigger;
            if ((trigger != null) && (trigger.symbols != null) && trigger.symbols.isVisible == false)
            {
                valid = true;
                break;
            }
        }

        return valid;
    }

    /// <summary>
    /// Only the entity list is unloaded. Items, tokens and spotlights are left alone. After the
    /// list is set to null, methods that use _entities throw NullReferenceException until
    /// SetProperties creates it again.
    /// </summary>
    public void UnloadAssets()
    {
        foreach (PuzzleEntity entity in _entities)
        {
            entity.Unload();
        }

        _entities.Clear();
        _entities = null;
    }

    #endregion Helpers
}
