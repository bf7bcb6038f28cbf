/*
 * Represents one cell of the editor board, holding its coordinate, whether it is an item cell, and
 * the piece data placed on it. UpdateInfo turns that data into the cell's text label or wall-state
 * graphic. Select, Highlight and HighlightLink only change the background color. ClearData swaps
 * in new data after unlinking this cell from every piece that links to it. Clicks are passed on
 * through OnItemClick, and Remove returns the cell to the manager's pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class LevelPieceBoardItem : BaseComponent, IPointerClickHandler
{
    #region Editor

    public event Action<LevelPieceBoardItem> OnItemClick;

    #endregion

    #region Properties

    // Public

    public PuzzleCoordinate coordinate { get { return _coordinate; } }

    public LevelEditorPieceData data { get { return _data; } }

    public bool isItem { get { return _isItem; } }

    #endregion

    #region Fields

    // Private

    private bool _isItem;
    private bool _isSelected;
    public Image layer;
    public Image background;
    public Image border;
    public Text label;
    public GameObject state;

    [Header("Colors")]
    public Color backgroundNormalColor;
    public Color backgroundSelectColor;
    public Color backgroundHighlightColor;
    public Color backgroundLinkColor;

    private PuzzleCoordinate _coordinate;
    private LevelEditorPieceData _data;

    #endregion

    #region Functions

    // Public

    public void Initialize(PuzzleCoordinate coordinates, bool isItem)
    {
        _coordinate = coordinates;
        _isItem = isItem;

        // Every cell starts as a Path piece until UpdateData or ClearData replaces it.
        _data = LevelEditorManager.instance.GetPiece(PuzzleTileType.Path);

        _isSelected = false;

        background.color = backgroundNormalColor;
             
        // Item cells show the extra layer image and use the item border, while piece cells hide
        // the layer and use the piece border.
        if (isItem == false)
        {
            layer.Hide();
            
            border.sprite = LibraryManager.GetSprite("level-editor-piece-border-piece");
        }
        else
        {
            layer.Show();

            border.sprite = LibraryManager.GetSprite("level-editor-piece-border-item");
        }

        UpdateInfo();

        Deselect();
    }

    public void UpdateInfo()
    {
        string abbreviation = _data.abbreviation.ToUpper();
        
        // Markers are tested in order, so a player wins over tokens and spotlights. For
        // abbreviation "ab": a player gives "{AB}", a token with a spotlight gives "*|AB|*", a
        // token alone gives "|AB|", and a spotlight alone gives "*AB*".
        if (_data.hasPlayer == true)
        {
            abbreviation = "{" + _data.abbreviation.ToUpper() + "}";
        }
        else if (_data.token != 0)
        {
            if (_data.spotlight != 0)
            {
                abbreviation = "*|" + _data.abbreviation.ToUpper() + "|*";
            }
            else
            {
                abbreviation = "|" + _data.abbreviation.ToUpper() + "|";
            }
        }
        else if (_data.spotlight != 0)
        {
            abbreviation = "*" + _data.abbreviation.ToUpper() + "*";
        }

        label.text = abbreviation;

        // Walls that have states show a graphic instead of text: only the child of state whose
        // index equals data.state is active, so state 2 turns on the third child. Any other piece
        // restores the text label.
        if (_data.type == PuzzleTileType.Wall && _data.statesCount > 0)
        {
            if (state.activeSelf == false)
            {
                state.SetActive(true);
                label.gameObject.SetActive(false);
            }

            for (int i = 0; i < state.transform.childCount; i++)
            {
                state.transform.GetChild(i).gameObject.SetActive(i == _data.state);
            }
        }
        else if (state.activeSelf == true)
        {
            state.SetActive(false);
            label.gameObject.SetActive(true);
        }
    }

    public void UpdateData(LevelEditorPieceData data)
    {
        _data = data;

        UpdateInfo();
    }

    public void ClearData(LevelEditorPieceData data)
    {
        // Matches are gathered first and unlinked afterward, so no linkedPieces list is changed
        // while it is being iterated.
        List<LevelPieceBoardItem> items = LevelEditorManager.instance.GetLinkersForPiece(this);

        List<LevelEditorPieceData> removes = new List<LevelEditorPieceData>();

        foreach (LevelPieceBoardItem i in items)
        {
            List<LevelPieceBoardItem> links = i.data.linkedPieces;

            foreach (LevelPieceBoardItem l in links)
            {
                if (l == this)
                {
                    removes.Add(i.data);
                }
            }
        }

        foreach (LevelEditorPieceData r in removes)
        {
            r.UnlinkPiece(this);
        }

        _data = data;

        UpdateInfo();
    }

    public void Remove()
    {
        // Despawns the cell back into the manager's pool rather than destroying it, so it can be
        // reused later.
        LevelEditorManager.instance.pool.Despawn(transform);
    }

    public void Select()
    {
        _isSelected = true;

        background.color = backgroundSelectColor;
    }

    public void Deselect()
    {
        _isSelected = false;

        background.color = backgroundNormalColor;
    }

    /// <summary>
    /// Highlight, Unhighlight and HighlightLink recolor the background without changing
    /// _isSelected, and Unhighlight resets to the normal color even on a selected cell.
    /// </summary>
    public void Highlight()
    {
        background.color = backgroundHighlightColor;
    }

    public void Unhighlight()
    {
        background.color = backgroundNormalColor;
    }

    public void HighlightLink()
    {
        background.color = backgroundLinkColor;
    }

    public string ToString()
    {
        // Produces text such as "[3x4] Wall" from the coordinate and the piece type.
        return "[" + _coordinate.x + "x" + _coordinate.y + "] " + _data.type;
    }

    // Protected

    protected override void OnShow() { }

    protected override void OnHide() { }

    // Event

    public void OnPointerClick(PointerEventData data) 
    {
        // Only raised when there is a subscriber, so an unwired cell ignores clicks.
        if (OnItemClick != null)
            OnItemClick(this);
    }

    #endregion
}
