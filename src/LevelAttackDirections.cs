/*
 * Mirrors a piece's attack-direction mask onto its child toggle tiles and writes the mask back on
 * each click. Initialize and then UpdateInfo must run before the panel is shown, since OnShow
 * reads both the tile list and the piece data.
 */
using System.Collections.Generic;

public class LevelAttackDirections : BaseComponent
{
    private List<LevelAttackDirectionItem> _directions;
    private LevelEditorPieceData _data;

    public void Initialize()
    {
        _directions = new List<LevelAttackDirectionItem>(GetComponentsInChildren<LevelAttackDirectionItem>());
    }

    public void UpdateInfo(LevelEditorPieceData data)
    {
        _data = data;
    }

    protected override void OnShow()
    {
        foreach (var item in _directions)
        {
            item.OnItemClick += OnAttackDirectionItemClick;
            // A tile starts selected when any bit of its direction is present in the piece's mask.
            item.Initialize((_data.attackDirection & item.direction) != 0);
        }
    }

    protected override void OnHide()
    {
        foreach (var item in _directions)
        {
            // Unsubscribing here pairs with OnShow, so repeated shows never attach the handler
            // twice.
            item.OnItemClick -= OnAttackDirectionItemClick;
        }
    }

    private BaseTrap.EnemyAttackDirection GetAttackDirection()
    {
        BaseTrap.EnemyAttackDirection value = BaseTrap.EnemyAttackDirection.None;

        foreach (var item in _directions)
        {
            if (item.isSelected)
            {
                value |= item.direction;
            }
        }

        return value;
    }

    private void OnAttackDirectionItemClick(LevelAttackDirectionItem item)
    {
        // The whole mask is rebuilt from every tile on each click rather than toggling one bit;
        // for example, two selected tiles give the OR of their two flags.
        _data.SetAttackDirection(GetAttackDirection());
    }
}
