/*
 * A trigger the player can switch: a tap made while adjacent asks the player to switch it to the
 * opposite state. Activate and Deactivate drive the base trigger and the animator.
 */
using DG.Tweening;
using UnityEngine;

public class Switch : BaseTrigger, IInteractableEntity
{
    public override void OnInitialState()
    {
        base.OnInitialState();
        // A switch that starts active is activated at once with symbols hidden.
        if (_data.isActive) Activate(true, false);
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        if (_data.isActive)
        {
            Activate(true, false);
        }
        else
        {
            Deactivate(true, false);
        }
    }

    public override void Activate(bool initialState = false, bool showSymbols = true)
    {
        base.Activate(initialState, showSymbols);
        animator.SetActive(true);
        // Called right away here, unlike the one-frame-delayed call in the other triggers.
        ResetJustActiveMachines();
    }

    public override void Deactivate(bool initialState = false, bool showSymbols = true)
    {
        base.Deactivate(initialState, showSymbols);
        animator.SetActive(false);
        ResetJustActiveMachines();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

    }

    public void OnTap(bool isPlayerAdjacent)
    {
        if (isPlayerAdjacent)
        {
            PuzzleEntitiesManager.instance.player.Switch(this, !_data.isActive);

            // The tutorial hears only taps made while adjacent.
            if (TutorialManager.HasTutorial())
            {
                TutorialManager.ExecuteTapInput(this);
            }
        }
    }
}
