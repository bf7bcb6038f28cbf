/*
 * Runtime state of one board entity, copied field by field from a PuzzlePieceData when it is
 * created. Later changes to id, activity, state, spotlight values and attack direction go through
 * setters on this copy and leave the source data's value fields untouched. It also keeps lists of
 * linked machines and triggers, which callers fill through LinkMachine and LinkTrigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleEntityData
{
	#region Variables
	private int _id;
	private PuzzleTileType _type;
	private bool _isMovable;
	private bool _isActive;
	private int _state;
	private int _statesCount;
	private int _spotlight;
	private int _spotlightId;
	private int _spotlightRotation;

	private BaseTrap.EnemyAttackRotation _attackRotation;
	private BaseTrap.EnemyAttackDirection _attackDirection;

	private List<BaseMachine> _linkedMachines;
	private List<BaseTrigger> _linkedTriggers;
    #endregion

    #region Constructor

	public PuzzleEntityData(PuzzlePieceData data)
	{
		_id = data.id;
		_type = data.type;
		// Must come after _type is assigned on the line above, because IsMovable reads the type
		// through this object.
		_isMovable = PuzzleHelper.IsMovable(this);
		_isActive = data.isActive;
		_state = data.state;
		// The count depends only on the tile type, not on anything stored in the source data.
		_statesCount = PuzzleHelper.GetStatesCount(_type);
		_spotlight = data.spotlight;
		_spotlightId = data.spotlightId;
		_spotlightRotation = data.spotlightRotation;

		_attackRotation = data.attackRotation;
		_attackDirection = data.attackDirection;

		// Both lists start empty and are not filled from the piece's tile links; machines and
		// triggers are added afterwards by callers.
		_linkedMachines = new List<BaseMachine>();
		_linkedTriggers = new List<BaseTrigger>();
	}
	#endregion

	#region Getters
	public int id { get { return _id; } }
	public PuzzleTileType type { get { return _type; } }
	public bool isMovable { get { return _isMovable; } }
	public bool isActive { get { return _isActive; } }
	public int state { get { return _state; } }
	public int statesCount { get { return _statesCount; } }
	public int spotlight { get { return _spotlight; } }
	public int spotlightId { get { return _spotlightId; } }
	public int spotlightRotation { get { return _spotlightRotation; } }

	public BaseTrap.EnemyAttackRotation attackRotation { get { return _attackRotation; } }
	public BaseTrap.EnemyAttackDirection attackDirection { get { return _attackDirection; } }

	public List<BaseMachine> linkedMachines { get { return _linkedMachines; } }
	public List<BaseTrigger> linkedTriggers { get { return _linkedTriggers; } }
	#endregion


	#region Functions

	public void SetID(int id)
	{
		_id = id;
	}

	public void SetActive(bool value)
	{
		_isActive = value;
	}

	public void SetState(int value)
	{
		_state = value;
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

	public void LinkMachine(BaseMachine machine)
	{
		_linkedMachines.Add(machine);
	}

	public void UnlinkMachine(BaseMachine machine)
	{
		// List.Remove drops only the first matching entry and does nothing for a machine that is
		// not linked.
		_linkedMachines.Remove(machine);
	}

	public void LinkTrigger(BaseTrigger trigger)
	{
		_linkedTriggers.Add(trigger);
	}

	public void UnlinkTrigger(BaseTrigger trigger)
	{
		_linkedTriggers.Remove(trigger);
	}

	public void SetAttackDirection(BaseTrap.EnemyAttackDirection direction)
	{
		_attackDirection = direction;
	}

	public override string ToString()
	{
		// Only the tile type is printed, so two entities of the same type look identical in logs.
		return "[" + _type + "]";
	}
	#endregion
}
