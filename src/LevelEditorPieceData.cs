/*
 * Stores the editor state of one board piece: its tile type, link type, item and active flags,
 * token, cycling state and spotlight values, enemy attack settings and the pieces linked to it.
 * The constructor derives the walkable, machine and trap flags and the state count from
 * PuzzleEditorHelper, and it takes the name and abbreviation from LevelEditorManager.instance, so
 * that instance must exist first. The Next methods advance a counter and wrap it back to zero.
 * Links are kept as a list without duplicates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LevelEditorPieceData
{
    private PuzzleTileType  _type;
    private LevelEditorManager.LinkType _linkType;
    private bool _isItem;
    private bool _isActive;
    private int _token;
    private bool _isWalkable;
    private bool _isMachine;
    private bool _isTrap;
    private bool _isTokenHolder;
    private int _state;
    private int _statesCount;
    private int _spotlight;
    private int _spotlightId;
    private int _spotlightRotation;
    private bool _hasPlayer;
    private string _name;
    private string _abbreviation;
    private BaseTrap.EnemyAttackRotation _attackRotation;
    private BaseTrap.EnemyAttackDirection _attackDirection;
    private List<LevelPieceBoardItem> _linkedPieces;
    
    /// <summary>
    /// The helpers below receive this half-built object, so the type, link type, item flag, active
    /// flag and token are assigned before they are called.
    /// </summary>
    public LevelEditorPieceData(PuzzleTileType type, LevelEditorManager.LinkType linkType = LevelEditorManager.LinkType.None, bool isItem = false)
    {
        _type = type;      
        _linkType = linkType;
        _isItem = isItem;
        _isActive = false;
        _token = 0;
        _isWalkable = PuzzleEditorHelper.IsWalkable(this);
        _isMachine = PuzzleEditorHelper.IsMachine(this);
        _isTrap = PuzzleEditorHelper.IsTrap(this);
        // Starts true, and nothing in this class changes it.
        _isTokenHolder = true;
        _state = 0;
        // Cached once here, so NextState keeps using this count even if the helper's answer would
        // later differ.
        _statesCount = PuzzleEditorHelper.GetStatesCount(this);
        _spotlight = 0;
        _spotlightId = 0;
        _spotlightRotation = 0;
        _hasPlayer = false;
		_name = LevelEditorManager.instance.GetPieceName (_type);
		_abbreviation = LevelEditorManager.instance.GetPieceAbbreviation (_type);
        _attackRotation = BaseTrap.EnemyAttackRotation.None;
        _attackDirection = BaseTrap.EnemyAttackDirection.None;
        _linkedPieces = new List<LevelPieceBoardItem>();
    }
    
    public PuzzleTileType type{ get{ return _type; } }
    public LevelEditorManager.LinkType linkType { get { return _linkType; } }
    public bool isItem { get { return _isItem; } }
    public bool isActive{ get{ return _isActive; } }
    public int token{ get{ return _token;} }
    public bool isWalkable{ get { return _isWalkable; } }
    public bool isMachine{ get { return _isMachine; } }
    public bool isTrap { get { return _isTrap; } }
    public bool isTokenHolder { get { return _isTokenHolder; } }
    public int state{ get{ return _state; } }
    public int statesCount{ get{ return _statesCount; } }
    public int spotlight { get{ return _spotlight; } }
    public int spotlightId { get{ return _spotlightId; } }
    public int spotlightRotation { get{ return _spotlightRotation; } }
    public bool hasPlayer{ get{ return _hasPlayer; } }
    public string name { get { return _name; } }
    public string abbreviation { get { return _abbreviation; } }
    public BaseTrap.EnemyAttackRotation attackRotation { get { return _attackRotation; } }
    public BaseTrap.EnemyAttackDirection attackDirection { get { return _attackDirection; } }
    public List<LevelPieceBoardItem> linkedPieces { get { return _linkedPieces; } }

    public void SetActive(bool value)
    {
        _isActive = value;
		// Walkability is recomputed because the helper is passed this object after the active flag
		// has changed.
		_isWalkable = PuzzleEditorHelper.IsWalkable(this);
        // Activating a piece clears its player flag, but deactivating it leaves that flag
        // unchanged.
        if (_isActive && _hasPlayer)
        {
            SetPlayer(false);
        }
    }

    public void SetToken(int value)
    {
        _token = value;
    }

    public void SetState(int value)
    {
        _state = value;
    }

    /// <summary>
    /// With three states the value goes 0, 1, 2, 0. With a count of zero it stays where it is.
    /// </summary>
    public void NextState()
    {
        if (_statesCount > 0)
        {
            SetState(_state + 1);
            if (_state > _statesCount-1)
            {
                SetState(0);
            }
        }
    }

    public void SetSpotlight(int value)
    {
        _spotlight = value;
    }

    public void SetSpotlightId(int value)
    {
        _spotlightId = value;
    }

    public void SetSpotlightRotation(int value)
    {
        _spotlightRotation = value;
    }

    /// <summary>
    /// The count is read on every call. If the helper returns zero, the value is reset to 0 each
    /// time.
    /// </summary>
    public void NextSpotlight()
    {
        SetSpotlight (_spotlight + 1);
        if (_spotlight > PuzzleEditorHelper.GetSpotlightCount()-1)
        {
            SetSpotlight (0);
        }
    }

    /// <summary>
    /// Wraps the same way as NextSpotlight, against the count returned by GetSpotlightIdCount.
    /// </summary>
    public void NextSpotlightId()
    {
        SetSpotlightId (_spotlightId + 1);
        if (_spotlightId > PuzzleEditorHelper.GetSpotlightIdCount ()-1)
        {
            SetSpotlightId (0);
        }
    }

    /// <summary>
    /// Wraps the same way as NextSpotlight, against the count returned by
    /// GetSpotlightRotationCount.
    /// </summary>
    public void NextSpotlightRotation()
    {
        SetSpotlightRotation (_spotlightRotation + 1);
        if (_spotlightRotation > PuzzleEditorHelper.GetSpotlightRotationCount ()-1)
        {
            SetSpotlightRotation (0);
        }
    }

    public void LinkPiece(LevelPieceBoardItem piece)
    {
        // IndexOf compares with Equals, so a piece that is already linked is not added a second
        // time.
        if(_linkedPieces.IndexOf(piece) == -1)
        {
            _linkedPieces.Add(piece);
        }
    }

    public void UnlinkPiece(LevelPieceBoardItem piece)
    {
        // Removing a piece that is not linked leaves the list unchanged.
        _linkedPieces.Remove(piece);
    }

    public void UnlinkAllPieces()
    {
        _linkedPieces.Clear();
    }

    public bool HasLink()
    {
        return _linkedPieces.Count > 0;
    }

    public void SetAttackRotation(BaseTrap.EnemyAttackRotation rotation)
    {
        _attackRotation = rotation;
    }

    public void SetAttackDirection(BaseTrap.EnemyAttackDirection direction)
    {
        _attackDirection = direction;
    }
    
    /// <summary>
    /// This setter does not check whether the piece is active. Only SetActive clears the player
    /// flag.
    /// </summary>
    public void SetPlayer(bool value)
    {
        _hasPlayer = value;
    }
}
