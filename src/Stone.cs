/*
 * Represents a stone the player can pick up and carry. When the level prepares, a stone resting on
 * a pressure pad activates that pad. Reset restores its state and snaps it back onto its assigned
 * tile; if that tile is an active gate, the gate is switched off and marked waiting to activate.
 * Tapping picks the stone up only when the player is adjacent and its tile is an item holder.
 */
using UnityEngine;

public class Stone : PuzzleEntity, ICarryableEntity, IInteractableEntity
{
	Transform _carryableObject;

	public PuzzleTileType carryableType
	{
		get { return _data.type; }
	}

	public Transform carryableObject
	{
		get { return _carryableObject; }
	}

	void OnLevelPreparing()
	{
		CheckInitialActivation();
	}

	public override void Reset(PuzzleEntityData entityData)
	{
		ToggleSplashPlane(true);

		_data.SetActive (entityData.isActive);
		_data.SetState (entityData.state);
		this.transform.position = PuzzleTilesManager.instance.GetPositionFromCoordinate(_assignedTile.data.coordinate);

		if(_assignedTile.data.type == PuzzleTileType.Gate)
		{
			Gate gate = _assignedTile.assignedEntity as Gate;
			
			if(gate.data.isActive)
			{
				gate.data.SetActive(false);
				gate.waitingToActivate = true;
				gate.UpdateState(true);
			}
		}
	}

	protected override void OnInitialized () {
		base.OnInitialized();
	
		// This handle child is what the carry interface exposes as the carried object.
		_carryableObject = _assetModel.FindDeepChild("Handle");
	}

	void CheckInitialActivation()
	{
		if(_assignedTile.data.type == PuzzleTileType.PressurePad)
		{
			BaseTrigger entity = _assignedTile.assignedEntity as BaseTrigger;
			entity.Activate (true, false);
			entity.ResetJustActiveMachines();
		}
	}

	public void OnTap (bool isPlayerAdjacent)
	{
		if(isPlayerAdjacent && PuzzleHelper.IsItemHolder(_assignedTile))
		{
			PuzzleEntitiesManager.instance.player.PickUp(this);
			
			if(TutorialManager.HasTutorial())
				TutorialManager.ExecuteTapInput(this);
		}
	}

	/// <summary>
	/// The explicit interface members forward to the entity's own move, game object, transform and
	/// data.
	/// </summary>
	void ICarryableEntity.MoveTo (Vector3 position)
	{
		MoveTo(position);
	}

	GameObject ICarryableEntity.gameObject
	{
		get { return this.gameObject; }
	}

	Transform ICarryableEntity.transform
	{
		get { return this.transform; }
	}

	PuzzleEntityData ICarryableEntity.data
	{
		get { return data; }
	}
}
