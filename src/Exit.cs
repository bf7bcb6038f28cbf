/*
 * Shows a level-dependent treasure on an exit machine and, once the exit is active, lets an
 * adjacent player tap to jump out with it. On initialization it finds the TreasureJoint child,
 * picks a reward type from the current level and instantiates the first matching prefab onto that
 * joint. Activation opens the animator and starts the treasure's particles, while a failed
 * activation only wobbles it.
 */
using Malee.Hive.Linq;
using UnityEngine;

public class Exit : BaseMachine, IInteractableEntity
{
    public ExitTreasure[] treasurePrefabs;

    public ExitAnimator animator
    {
        get { return _animator as ExitAnimator; }
    }

    private Transform treasureJoint;
    private ExitTreasure treasure;

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        UpdateState(true);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        treasureJoint = _assetModel.FindDeepChild("TreasureJoint");
        // The joint must be found first because SetTreasure parents the new treasure to it.
        SetTreasure(GetTreasure(LevelManager.currentLevel));
    }

    protected override void OnActivated(bool initialState = false)
    {
        base.OnActivated(initialState);

        animator.SetActive(true);

        if (treasure)
            treasure.particles.Play();

        // sounds
        if (!initialState && activateSound != null)
            activateSound.Play();
    }

    protected override void OnActivatedFail(bool initialState = false)
    {
        animator.Wobble();
    }

    protected override void OnDeactivated(bool initialState = false)
    {
        base.OnDeactivated(initialState);

        animator.SetActive(false);

        // sounds
        if (!initialState && deactivateSound != null)
            deactivateSound.Play();
    }


    //
    // Getters
    //
    private ExitTreasure GetTreasure(Level level)
    {
        if (level)
        {
            // MapPiece fallback when map piece already found
            Level.ExitReward reward = level.exitReward;

            // A map piece the user already has is replaced by a gem reward.
            if (reward == Level.ExitReward.MapPiece && User.Instance.IsMapPieceUnlocked(level.mapPiece))
                reward = Level.ExitReward.Gem;

            // return treasure by type
            return GetTreasure(reward);
        }

        // Without a current level the gem reward is used.
        return GetTreasure(Level.ExitReward.Gem);
    }

    private ExitTreasure GetTreasure(Level.ExitReward type)
    {
        var treasure = treasurePrefabs.FirstOrDefault(t => t.type == type);
        // Returns a new instance, or null when no prefab has that type, which SetTreasure reports
        // as a warning.
        return treasure ? Instantiate(treasure) : null;
    }

    //
    // Setters
    //
    private void SetTreasure(ExitTreasure treasure)
    {
        if (treasure)
        {
            this.treasure = treasure;
            // Parenting and then zeroing localPosition places the treasure exactly on the joint.
            this.treasure.transform.SetParent(treasureJoint, true);
            this.treasure.transform.localPosition = Vector3.zero;
        }
        else
        {
            Debug.LogWarning("Exit has no Treasure!");
        }
    }

    //
    // IInteractableEntity implementation
    //
    public void OnTap(bool isPlayerAdjacent)
    {
        // Taps from a player who is not adjacent, or on an inactive exit, are ignored.
        if (isPlayerAdjacent && data.isActive)
        {
            PuzzleEntitiesManager.instance.player.JumpToExit(this, treasure);

            if (TutorialManager.HasTutorial())
                TutorialManager.ExecuteTapInput(this);
        }
    }
}
