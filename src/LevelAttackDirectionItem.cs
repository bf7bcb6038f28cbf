/*
 * A toggle tile for one attack direction: a click flips its selected flag, recolors the
 * background, then raises OnItemClick so a listener can read the new state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelAttackDirectionItem : BaseComponent, IPointerClickHandler
{
    public event Action<LevelAttackDirectionItem> OnItemClick;

    /// <summary>
    /// The flag this tile contributes to an attack-direction mask while selected.
    /// </summary>
    public BaseTrap.EnemyAttackDirection direction;

    public Image background;

    private bool _isSelected;

    public bool isSelected { get { return _isSelected; } }

    public void Initialize(bool isSelected)
    {
        _isSelected = isSelected;

        UpdateState();
    }

    public void UpdateState()
    {
        // Both colors share alpha 76; only the RGB part tells selected from unselected.
        if (_isSelected)
        {
            background.SetColor(new Color32(70, 108, 161, 76));
        }
        else
        {
            background.SetColor(new Color32(47, 40, 38, 76));
        }
    }

    protected override void OnShow()
    {
    }

    protected override void OnHide()
    {
    }

    public void OnPointerClick(PointerEventData data)
    {
        // The state flips before the event fires, so listeners reading isSelected see the new
        // value.
        _isSelected = !_isSelected;
        UpdateState();

        if (OnItemClick != null)
        {
            OnItemClick(this);
        }
    }
}
