/*
 * A dock trigger that activates its links only when the movable blocker on its tile would step
 * into the dock's own state, and tints its model by that state.
 */
using UnityEngine;

public class Dock : BaseTrigger, IWalkableEntity
{
	#region Puzzle Manager

	public override void Activate(bool initialState = false, bool showSymbols = true)
	{
		if(_assignedTile.HasItem() && _assignedTile.assignedItem.data.type == PuzzleTileType.MovableBlocker)
		{
			// The blocker's next state wraps to 1 and never to 0. With statesCount 4, state 3
			// gives 4, which wraps to 1, so only a dock whose state is 1 activates.
			var newState = _assignedTile.assignedItem.data.state + 1;
			if(newState >= _assignedTile.assignedItem.data.statesCount)
			{
				newState = 1;
			}

			if(_data.state == newState)
			{
				base.Activate(initialState, showSymbols);
			}
		}
	}

	public override void Deactivate(bool initialState = false, bool showSymbols = true)
	{
		base.Deactivate(initialState, showSymbols);
	}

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

	protected override void OnInitialized() 
	{
		base.OnInitialized();

		UpdateState();
	}

	private void UpdateState() 
	{
		var color = Color.white;
		// States 1 to 4 darken from light grey to black; any other state leaves the tint white.
		switch(_data.state) 
		{
			case 1: color = new Color(0.9f, 0.9f, 0.9f); 
				break;
			case 2: color = new Color(0.6f, 0.6f, 0.6f); 
				break;
			case 3: color = new Color(0.3f, 0.3f, 0.3f); 
				break;
			case 4: color = new Color(0f, 0f, 0f); 
				break;
		}
		
		_assetDefinition.SetExtra(color);
	}

	#endregion
}
