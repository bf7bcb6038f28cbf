/// <summary>
/// A trigger tile that switches its linked machines on and off, and on the player's first
/// interaction shows its symbols and, if it is wired to an exit, gold. OnInitialState records
/// whether any linked machine is an exit and clears the gold. It then asks the entities manager to
/// spawn symbols, which arrive through SetSymbols. Activate and Deactivate set the data's active
/// flag. Unless a hint resolve is running, they then forward the change to each linked machine,
/// play their sound and call OnInteraction. OnInteraction shows symbols and gold at most once each,
/// and makes the player read the journal if either appeared.
/// </summary>
public class BaseTrigger : PuzzleEntity 
{
	#region Fields

	private bool isExitTrigger;
	private bool isGoldVisible;
	private PuzzleSymbol.Link _symbols;

	public SoundClip activateSound;
	public SoundClip deactivateSound;

	#endregion

	#region Properties

	public BaseTriggerAnimator animator
	{
		get { return _animator as BaseTriggerAnimator; }
	}

	public PuzzleSymbol.Link symbols
	{
		get	{ return _symbols; }
	}
	#endregion

	#region Puzzle Manager

	public override void OnInitialState()
	{
		base.OnInitialState();

		isExitTrigger = IsConnectedToExit();
		isGoldVisible = false;

		if(_assetDefinition && isExitTrigger)
		{
			_assetDefinition.SetGold(0f);
		}

		PuzzleEntitiesManager.instance.SpawnSymbols(this);
	}

	public virtual void SetSymbols(PuzzleSymbol.Link symbols)
	{
		_symbols = symbols;
	}

	public virtual void Activate(bool initialState = false, bool showSymbols = true)
	{
		_data.SetActive(true);
		
		if(!HintManager.isResolve)
		{
			var link = data.linkedMachines;
			// Set when any linked machine's Activate returns true. It is passed to OnInteraction
			// as canShowSymbols, so symbols appear only then, while gold can still show.
			var playSound = false;	// only play the sound if they were inactive coming into this trigger activation
			foreach(var machine in link)
			{
				if(machine.Activate(this, initialState, showSymbols, false))
				{
					playSound = true;
				}				
			}

			// play sound
			if(activateSound != null)
			{
				activateSound.Play();
			}

			if(showSymbols)
			{
				OnInteraction(playSound);
			}
		}
	}

	public virtual void Deactivate(bool initialState = false, bool showSymbols = true)
	{
		_data.SetActive(false);

		if(!HintManager.isResolve)
		{
			var link = data.linkedMachines;
			foreach(var machine in link)
			{
				machine.Deactivate(this, initialState, showSymbols, false);
			}

			if(showSymbols)
			{
				OnInteraction(true);
			}

			// play sound
			if(deactivateSound != null)
			{
				deactivateSound.Play();
			}
		}
	}
	#endregion

	protected bool IsConnectedToExit()
	{
		var isExit = false;
		var machines = _data.linkedMachines;
		foreach(var machine in machines)
		{
			if(machine.data.type == PuzzleTileType.Exit)
			{
				isExit = true;
				break;
			}
		}

		return isExit;
	}

	public void ResetJustActiveMachines()
	{
		var machines = _data.linkedMachines;
		foreach(var machine in machines)
		{
			machine.isJustActive = false;
		}
	}

	/// <summary>
	/// Shows gold once, only for an exit trigger with an asset definition while the player is
	/// alive. A restore skips recording the reveal in the game state. Returns whether gold was
	/// shown.
	/// </summary>
	public bool ShowExitGold(bool fromRestore)
	{
		if(!isGoldVisible && isExitTrigger && _assetDefinition && !PuzzleEntitiesManager.instance.player.IsDead(true))
		{
			if(!fromRestore)
			{
				User.Instance.gameState.AddRevealed(assignedTile.data.coordinate, GameState.RevealedType.Gold);
			}

			_assetDefinition.SetGold(1f, 1.2f);
			isGoldVisible = true;
			return true;
		}
		return false;
	}

	private void OnInteraction(bool canShowSymbols)
	{
		var showedSomething = false;

		if(_symbols && !_symbols.isVisible && canShowSymbols && !PuzzleEntitiesManager.instance.player.IsDead(true))
		{
			_symbols.Show(PuzzleSymbol.RevealType.Default);
			showedSomething = true;
		}
		if(ShowExitGold(false))
		{
			showedSomething = true;
		}
		if(showedSomething)
		{
			PuzzleEntitiesManager.instance.player.animator.ReadJournal(0.5f);
		}
	}
}
