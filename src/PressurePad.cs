/*
 * A walkable trigger pad whose animator mirrors the trigger's active flag. Reset applies the
 * restored flag, and Activate and Deactivate set it after the base trigger has updated its links;
 * the walk hooks do nothing.
 */
using UnityEngine;

public class PressurePad : BaseTrigger, IWalkableEntity
{	
	#region Puzzle Manager

	public override void Reset(PuzzleEntityData entityData)
	{
		base.Reset(entityData);

		if(_data.isActive)
		{
			animator.SetActive(true);
		}
		else
		{
			animator.SetActive(false);
		}
	}

	public override void Activate(bool initialState = false, bool showSymbols = true)
	{
		base.Activate(initialState, showSymbols);
		animator.SetActive(true);
	}

	public override void Deactivate(bool initialState = false, bool showSymbols = true)
	{
		base.Deactivate(initialState, showSymbols);
		animator.SetActive(false);
	}
	#endregion

	#region IWalkable
	public void OnPlayerWalkedOn()
	{
		
	}

	public void OnPlayerWalkedOff()
	{
		
	}

	public Transform GetPlayerPivot() 
	{ 
		return _assetModel;
	}
	#endregion
}
