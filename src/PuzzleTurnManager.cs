/*
 * Runs the puzzle's turn order as a singleton. When the level is ready, it gathers the tiles'
 * turn-taking entities and items, plus every spotlight, into one list, then gives the move to the
 * player. A round locks player input and walks that list in order through ProcessNextRound, which
 * calls itself once per entry. The final round does the same with isFinalMove set, then gives the
 * move back to the player after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleTurnManager : Singleton<PuzzleTurnManager>
{
    /// <summary>
    /// Index of the entry acting now; it is -1 between rounds so the next increment starts at 0.
    /// </summary>
    private int _currentTurnIndex;

    private bool _isFinalMove;

    private ITurnEntity _currentEntity;

    /// <summary>
    /// Rebuilt by PrepareTurns; RemoveEntityTurn shifts later entries down one index.
    /// </summary>
    private List<ITurnEntity> _turns;

    #region ShortCut
    // /////////////////////////////////////////////////
    //
    // ShortCut
    //
    // /////////////////////////////////////////////////

    public static PuzzleTurnManager instance
    {
        get
        {
            return Singleton<PuzzleTurnManager>._instance;
        }
    }

    #endregion

    #region Property
    // /////////////////////////////////////////////////
    //
    // Property
    //
    // /////////////////////////////////////////////////

    public bool isFinalMove
    {
        get { return _isFinalMove; }
    }

    #endregion

    #region Handle Events
    // /////////////////////////////////////////////////
    //
    // Handle Events
    //
    // /////////////////////////////////////////////////

    private void OnLevelReady()
    {
        PrepareTurns();

        ExecutePlayerTurn();
    }

    #endregion

    #region Internal Functions
    // /////////////////////////////////////////////////
    //
    // Internal Functions
    //
    // /////////////////////////////////////////////////

    public void ExecuteRound()
    {
        _isFinalMove = false;

        // Input stays locked after this round; only ExecutePlayerTurn unlocks it.
        PuzzleTilesManager.instance.input.CanMove(false);

        ProcessNextRound();
    }

    public void ExecuteFinalRound()
    {
        ExecuteFinalRound(0);
    }

    public void ExecuteFinalRound(float delay)
    {
        StartCoroutine(ExecuteFinalRoundInternal(delay));
    }

    public void ExecutePlayerTurn()
    {
        PuzzleTilesManager.instance.input.CanMove(true);

        PuzzleEntitiesManager.instance.player.StartGlowAdjacentItems();
    }

    public void EndPlayerTurn()
    {
        PuzzleEntitiesManager.instance.player.StopGlowAdjacentItems();
    }

    public void RemoveEntityTurn(ITurnEntity entity)
    {
        _turns.Remove(entity);
    }

    #endregion

    #region Helper Functions
    // /////////////////////////////////////////////////
    //
    // Helper Functions
    //
    // /////////////////////////////////////////////////

    protected override void SetProperties()
    {
        _currentTurnIndex = -1;
    }

    private void PrepareTurns()
    {
        _turns = new List<ITurnEntity>();

        List<PuzzleTile> list = PuzzleTilesManager.instance.GetAllTiles();

        foreach(PuzzleTile tile in list)
        {
            // One tile can add two turns, its entity first and then its item.
            if(tile.HasEntity() == true && tile.assignedEntity is ITurnEntity)
            {
                _turns.Add((tile.assignedEntity as ITurnEntity));
            }

            if(tile.HasItem() == true && tile.assignedItem is ITurnEntity)
            {
                _turns.Add((tile.assignedItem as ITurnEntity));
            }
        }

        List<Spotlight> spotlights = PuzzleEntitiesManager.instance.spotlights;

        foreach(Spotlight spotlight in spotlights)
        {
            _turns.Add(spotlight);
        }
    }

    private void ProcessNextRound()
    {
        // While a hint is resolving, no entry acts and the index stays where it is.
        if(HintManager.isResolve == true)
        {
            return;
        }

        bool canExecuteEntity = false;

        if(_turns.Count > 0)
        {
            _currentTurnIndex++;

            // Past the end the index resets to -1, which ends the round; with 3 entries, indices
            // 0, 1 and 2 act, then 3 resets.
            if(_currentTurnIndex > _turns.Count - 1)
            {
                _currentTurnIndex = -1;
                _currentEntity = null;
            }
            else
            {
                _currentEntity = _turns[_currentTurnIndex];

                if((_currentEntity as PuzzleEntity).data.type == PuzzleTileType.DartTrap)
                {
                    BaseMachine machine = _currentEntity as BaseMachine;

                    // A dart trap with isJustActive set skips this one turn and clears the flag,
                    // so it acts from the next round on.
                    if(machine.isJustActive == true)
                    {
                        canExecuteEntity = true;

                        machine.isJustActive = false;
                    }
                }

                if(canExecuteEntity == false)
                {
                    _currentEntity.ExecuteTurn();
                }

                // Each call handles one entry, so a whole round runs at once, with recursion as
                // deep as the list.
                ProcessNextRound();
            }
        }
    }

    private IEnumerator ExecuteFinalRoundInternal(float delay)
    {
        _isFinalMove = true;

        ProcessNextRound();

        // All entries have acted before this wait; only the return to the player is delayed.
        yield return new WaitForSeconds(delay);

        ExecutePlayerTurn();
    }

    #endregion
}
