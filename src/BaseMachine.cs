/*
 * Runs a puzzle machine's on/off state from the triggers linked to it. The active flag lives in
 * the inherited `_data`. `OnInitialized` records the starting flag in `_startActive`. `Activate`
 * and `Deactivate` then move the flag away from that starting value or back to it. `UpdateState`
 * sends the result to the `OnActivated` or `OnDeactivated` hooks that subclasses override. Symbols
 * are revealed after non-forced activations and deactivations. `_isJustActive` is cleared at
 * initialization, at each state update and after each state pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseMachine : PuzzleEntity
{
	protected bool _startActive;
	protected bool _isJustActive;
	protected PuzzleSymbol.Link _symbols;
	public SoundClip activateSound;
	public SoundClip deactivateSound;

	public BaseMachineAnimator animator
	{
		get { return this._animator as BaseMachineAnimator; }
	}

	public bool startActive
	{
		get { return this._startActive; }
	}

	public bool isJustActive
	{
		get { return this._isJustActive; }
		set { this._isJustActive = value; }
	}

	/// <summary>
	/// Runs the hook that matches the stored flag with `initialState` true, so subclasses can set
	/// their look without playing a transition.
	/// </summary>
	public override void OnInitialState()
	{
		base.OnInitialState();

		this.UpdateState(true);
	}

	public override void OnAfterState()
	{
		base.OnAfterState();

		this._isJustActive = false;
	}

	/// <summary>
	/// A forced call sets the flag to true whatever `_startActive` is, shows no symbols, and always
	/// returns true. Otherwise the call succeeds only when every linked trigger is active, and the
	/// flag is flipped away from its starting value. A machine that started active therefore
	/// switches off when it is activated. `UpdateState` runs even when the flag did not change.
	/// </summary>
	public virtual bool Activate(BaseTrigger trigger, bool initialState = false, bool showSymbols = true, bool forceActivate = false)
	{
		if (forceActivate == true)
		{
			this._data.SetActive(true);
			this.UpdateState(initialState);

			return true;
		}

		if (this.ShouldActivate() == true)
		{
			if (this._startActive == true)
			{
				this._data.SetActive(false);
			}
			else
			{
				this._data.SetActive(true);
			}

			this.UpdateState(initialState);
			this.TryShowSymbols(showSymbols);

			return true;
		}

		this.OnActivatedFail(false);

		return false;
	}

	/// <summary>
	/// A non-forced call restores the starting value of the flag. A forced call always turns it
	/// off. The hooks run only when the flag actually changed, so repeated deactivation fires
	/// nothing.
	/// </summary>
	public virtual void Deactivate(BaseTrigger trigger, bool initialState = false, bool showSymbols = true, bool forceDeactivate = false)
	{
		bool over = this._data.isActive;

		if (forceDeactivate == true)
		{
			this._data.SetActive(false);
		}
		else
		{
			if (this._startActive == true)
			{
				this._data.SetActive(true);
			}
			else
			{
				this._data.SetActive(false);
			}

			this.TryShowSymbols(showSymbols);
		}

		if (over != this._data.isActive)
		{
			this.UpdateState(initialState);
		}
	}

	public virtual void SetSymbols(PuzzleSymbol.Link symbols)
	{
		this._symbols = symbols;
	}

	/// <summary>
	/// `_isJustActive` is cleared before the hook runs, so a value a subclass sets inside its hook
	/// lasts until `OnAfterState`.
	/// </summary>
	public void UpdateState(bool initialState = false)
	{
		this._isJustActive = false;

		if (this._data.isActive == true)
		{
			this.OnActivated(initialState);
		}
		else
		{
			this.OnDeactivated(initialState);
		}
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();

		this._startActive = _data.isActive;

		//Is entity just activated?
		this._isJustActive = false;
	}

	protected virtual void OnActivated(bool initialState = false)
	{
	}

	protected virtual void OnActivatedFail(bool initialState = false)
	{
	}

	protected virtual void OnDeactivated(bool initialState = false)
	{
	}

	/// <summary>
	/// Returns true when the trigger list is empty. It stops at the first inactive trigger it
	/// finds.
	/// </summary>
	protected bool ShouldActivate()
	{
		bool valid = true;
		List<BaseTrigger> triggers = this._data.linkedTriggers;

		foreach (BaseTrigger trigger in triggers)
		{
			if (trigger.data.isActive == false)
			{
				valid = false;

				break;
			}
		}

		return valid;
	}

	protected void TryShowSymbols(bool showSymbols)
	{
		// Shows symbols only when they are assigned and still hidden, the caller asked for them,
		// and the player is not dead.
		if (this._symbols && this._symbols.isVisible == false && showSymbols == true && !PuzzleEntitiesManager.instance.player.IsDead(true))
		{
			this._symbols.Show(PuzzleSymbol.RevealType.Default);
		}
	}
}
