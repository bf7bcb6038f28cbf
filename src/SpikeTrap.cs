/*
 * A single-tile spike trap that cycles through three states: 0 safe, 1 warning and 2 attack. On
 * each turn ExecuteTurn switches the machine to Attack. Attack's Enter advances 0→1→2→0 by calling
 * the matching state method, then returns to Idle. The attack breaks an explosive on the tile, is
 * blocked by any other item, and kills a player on the tile or strips their armour. OnInitialState
 * and Reset apply the stored state directly without advancing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpikeTrap : BaseTrap
{

    #region Sound

    public SoundClip spikeAttack;
    public SoundClip spikeKill;
    public SoundClip doorsOpen;

    #endregion

    #region Property Methods

    public SpikeTrapAnimator animator
    {
        get
        {
            return _animator as SpikeTrapAnimator;
        }
    }

    #endregion

    #region Event Methods

    public override void OnInitialState()
    {
        base.OnInitialState();

        switch (_data.state)
        {
            case 0:
                {
                    SafeState();
                }
                break;

            case 1:
                {
                    WarningState();
                }
                break;

            case 2:
                {
                    AttackState();
                }
                break;
        }
    }
    
    public override void ExecuteTurn()
    {
        base.ExecuteTurn();

        _machine.Set<Attack>();
    }

    public override List<PuzzleTile> GetAttackZone()
    {
        // The attack zone is only the trap's own tile.
        PuzzleTile attackTile = PuzzleTilesManager.instance.GetTile(_assignedTile.data.coordinate);

        return new List<PuzzleTile>()
        {
            attackTile
        };
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        switch (_data.state)
        {
            case 0:
                {
                    SafeState();
                }
                break;

            case 1:
                {
                    WarningState();
                }
                break;

            case 2:
                {
                    AttackState();
                }
                break;
        }
    }

    public override void OnItemAdded()
    {
        // Tells the animator an item is on the tile. OnItemRemoved clears this.
        animator.HasObject(true);
    }

    public override void OnItemRemoved()
    {
        animator.HasObject(false);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Forces the safe state no matter which state is current.
    /// </summary>
    public void Resolve()
    {
        SafeState();
    }

    #endregion

    #region Private Methods

    protected override void OnEnemyReady()
    {
        base.OnEnemyReady();

        _machine.Set<Idle>();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    void SafeState()
    {
        animator.SetState1();
        _data.SetState(0);

        _assetDefinition.SetExtra(-0.2f, 0.15f);
    }

    void WarningState()
    {
        animator.SetState2();
        _data.SetState(1);

        _assetDefinition.SetExtra(0.1f, 0.25f);

        if (doorsOpen != null)
        {
            doorsOpen.Play();
        }
    }

    void AttackState()
    {
        // Stays true unless a non-explosive item blocks the spikes.
        bool tileIsAttacked = true;
        _assetDefinition.SetExtra(-0.2f, 0.15f);

        if (_assignedTile.HasItem())
        {
            // An explosive on the tile is broken and the spikes still fire.
            if (_assignedTile.assignedItem.data.type == PuzzleTileType.Explosive)
            {
                IDestructableEntity destructable = _assignedTile.assignedItem as IDestructableEntity;
                destructable.Break();
            }
            else
            {
                // Any other item blocks the spikes. The doors sound plays instead of the attack
                // sound.
                tileIsAttacked = false;
                if (doorsOpen != null)
                {
                    doorsOpen.Play();
                }
            }
        }

        if (tileIsAttacked)
        {
            animator.SetState3();
            if (spikeAttack != null)
            {
                spikeAttack.Play();
            }
        }

        //Attack player
        if (PuzzleEntitiesManager.instance.player.coordinate == _assignedTile.data.coordinate)
        {
            if (PuzzleEntitiesManager.instance.player.hasArmor)
            {
                animator.SetState3();
                PuzzleEntitiesManager.instance.player.RemoveArmor();
                // The armour absorbs the hit, and the trap still ends in state 2.
                _data.SetState(2);
            }
            else
            {
                animator.SetKill();
                if (spikeKill != null)
                {
                    spikeKill.Play();
                }

                // In this branch the stored state is not set to 2.
                PuzzleEntitiesManager.instance.player.Death(_data.type);
            }
        }
        else
        {
            _data.SetState(2);
        }
    }

    #endregion

    #region Custom Classes
			
	class Idle : BaseTrapState
	{}

	class Attack : BaseTrapState
	{
		SpikeTrap _trap;

		public override void Enter()
		{
			_trap = GetTrap<SpikeTrap>();

			// Example: state 1 calls AttackState, which sets 2. On the next turn, state 2 calls
			// SafeState, which sets 0.
			switch (_trap.data.state)
			{
				case 0:
					_trap.WarningState();
					break;
				case 1:
					_trap.AttackState();
					break;
				case 2:
					_trap.SafeState();
					break;
			}

			_machine.Set<Idle>();
		}

		public override void Exit()
		{}
	}

    #endregion

}
