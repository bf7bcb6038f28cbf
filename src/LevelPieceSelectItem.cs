/*
 * Represents one entry in the editor's piece palette. It shows the piece name in upper case and
 * marks selection by fading its border and label. Clicks are passed to subscribers through
 * OnItemClick, and Remove returns the entry to the manager's pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class LevelPieceSelectItem : BaseComponent, IPointerClickHandler
{
    #region Editor

    public event Action<LevelPieceSelectItem> OnItemClick;

    #endregion

    #region Properties

    // Public

    public LevelEditorPieceData data { get { return _data; } }

    #endregion

    #region Fields

    // Private

    private bool _isSelected;
    public Image background;
    public Image border;
    public Text label;
    private LevelEditorPieceData _data;

    #endregion

    #region Functions

    // Public

    public void Initialize(LevelEditorPieceData data)
    {
        _data = data;

        _isSelected = false;

        label.text = _data.name.ToUpper();         

        Deselect();
    }

    public void Remove()
    {
        LevelEditorManager.instance.pool.Despawn(transform);
    }

    public void Select()
    {
        _isSelected = true;

        // A selected entry draws border and label fully opaque, while Deselect fades both to 0.4
        // alpha.
        border.SetAlpha(1);
        label.SetAlpha(1);
    }

    public void Deselect()
    {
        _isSelected = false;

        border.SetAlpha(0.4f);
        label.SetAlpha(0.4f);
    }

    // Protected

    protected override void OnShow() { }

    protected override void OnHide() { }

    // Event

    public void OnPointerClick(PointerEventData data)
    {
        if (OnItemClick != null)
            OnItemClick(this);
    }

    #endregion
}
