/*
 * Moves a puzzle spotlight across the board in answer to the player's steps, projects its shadow,
 * and docks it when it lands on a matching dock. Each turn ExecuteTurn derives a step from the
 * player's movement. MoveTo then updates the grid coordinate and rotation at once and checks for a
 * dock, and OnUpdate eases the model toward the new position over a fraction of a second. During
 * that animation four ShadowCoord probes track which tiles the shadow edge covers, and they mark
 * the SpotlightManager's receivers dirty when those tiles change. SaveSnapshot and LoadSnapshot
 * copy activity, rotation, coordinate and dock so a turn can be restored.
 */
using UnityEngine;

public class Spotlight : BaseMachine, ITurnEntity
{
	//backup
	struct Snapshot
	{
		public bool active;
		public int rotation;
		public PuzzleCoordinate coordinate;
		public SpotlightDock dock;
	
		public PuzzleEntityData data;
	}
	
	Snapshot _snapshot;
	/// <summary>
	/// One probe per horizontal direction, right, left, forward and back, filled in OnInitialized;
	/// ApplyShadowReceivers depends on this fixed order.
	/// </summary>
	ShadowCoord[] shadowCoords = new ShadowCoord[4];

	public ShadowProjector projector;
	public LightShaft lightShaft;

	PuzzleCoordinate _coordinate;
	/// <summary>
	/// The player coordinate seen at the last move. ExecuteTurn compares against it to get the
	/// player's step, and activation and snapshot loading reset it to the player's current tile.
	/// </summary>
	PuzzleCoordinate _playerLastCoordinate;
	SpotlightDock _dock;

	bool _shouldRotate;
	int _currentRotation;
	Vector3 _beamInitialPosition;

	/// <summary>
	/// Animation state for one move: MoveTo sets it and OnUpdate consumes it until the lerp reaches
	/// 1. moveDidActivate defers TurnOff until the spotlight has visibly arrived on its dock.
	/// </summary>
	bool move;
	float moveEndTime;
	float moveStartTime;
	bool moveDidActivate;
	Vector3 moveOrigin;
	Vector3 moveTarget;
	Quaternion startRotation;
	Quaternion targetRotation;
	/// <summary>
	/// True between OnLevelPreparing and OnLevelReady; while set, OnUpdate fully re-orients the
	/// light shaft every frame.
	/// </summary>
	bool levelPreparing;

	[SerializeField] AnimationCurve moveEasing;

	/// <summary>
	/// Half the projector's shadow size, used as the distance at which the shadow probes sample
	/// tiles and as the light shaft's orientation radius.
	/// </summary>
	float projectorRadius;
	/// <summary>
	/// Field initialisers run before the object exists, so the random flicker timing is set in
	/// OnInitialized instead.
	/// </summary>
	float alphaTime;
	float alphaFlicker;

	public PuzzleCoordinate coordinate
	{
		get { return _coordinate; }
	}

	void OnLevelPreparing()
	{
		levelPreparing = true;
		// Docks the spotlight at once if it starts on a dock that should activate, and sets
		// projector and shaft visibility to match the active flag.
		CheckInitialActivation(_coordinate);
	}

	void OnLevelReady()
	{
		levelPreparing = false;

		if(lightShaft.isActiveAndEnabled)
			lightShaft.Orient (projectorRadius, 1f);
	}

    public void SaveSnapshot()
    {
		_snapshot.active = _data.isActive;
		_snapshot.rotation = _data.spotlightRotation;
		_snapshot.coordinate = coordinate;
		_snapshot.dock = _dock;
    }
    
    public void LoadSnapshot()
    {
		// Restoring snaps the position straight to the saved coordinate with no animation;
		// rotation is reapplied only when the stored value is above zero.
		_data.SetSpotlightRotation(_snapshot.rotation);
		_data.SetActive(_snapshot.active);
		_coordinate = _snapshot.coordinate;
		// The dock link is restored too, so a docked spotlight stays on its dock.
		_dock = _snapshot.dock;
		_playerLastCoordinate = LevelManager.currentLevelData.board.playerCoordinate;

		transform.position = SpotlightManager.instance.GetPositionFromCoordinate(_coordinate);

		if(_data.spotlightRotation > 0)
			SetRotation();

        SpotlightManager.instance.RegisterSpotlight (this);
    }
    
    public ShadowCoord[] GetShadowCoords()
    {
        return shadowCoords;
    }

	public override void ExecuteTurn()
	{
		// Docked or inactive spotlights never move, and nothing happens unless the player changed
		// tile since the recorded coordinate.
		if(_dock == null && _data.isActive)
		{
			PuzzleCoordinate moveDirection = null;
			PuzzleCoordinate playerCoordinate = PuzzleEntitiesManager.instance.player.coordinate;
			PuzzleCoordinate playerDirection = playerCoordinate.Subtract(_playerLastCoordinate);

			if(_playerLastCoordinate != playerCoordinate)
			{
				// The spotlight value picks how the player's step maps to the spotlight's step: 1
				// uses its Inverse, 2 and 3 keep only the y or x of that Inverse, 4 copies the
				// step, 5 and 6 copy only its y or x, and 7 and 8 mix the step and its Inverse per
				// axis. Example: with value 6 and a player step of (1,1), the spotlight moves
				// (1,0).
				if(_data.spotlight == 1)
				{
					moveDirection = playerDirection.Inverse();
				}
				else if(_data.spotlight == 2)
				{
					moveDirection = playerDirection.Inverse();
					moveDirection = new PuzzleCoordinate(0, moveDirection.y);
				}
				else if(_data.spotlight == 3)
				{
					moveDirection = playerDirection.Inverse();
					moveDirection = new PuzzleCoordinate(moveDirection.x, 0);
				}
				else if(_data.spotlight == 4)
				{
					moveDirection = playerCoordinate.Subtract(_playerLastCoordinate);
				}
				else if(_data.spotlight == 5)
				{
					moveDirection = new PuzzleCoordinate(0, playerDirection.y);
				}
				else if(_data.spotlight == 6)
				{
					moveDirection = new PuzzleCoordinate(playerDirection.x, 0);
				}
				else if(_data.spotlight == 7)
				{
					PuzzleCoordinate inverseDirection = playerDirection.Inverse();
					moveDirection = new PuzzleCoordinate(playerDirection.x, inverseDirection.y);
				}
				else if(_data.spotlight == 8)
				{
					PuzzleCoordinate inverseDirection = playerDirection.Inverse();
					moveDirection = new PuzzleCoordinate(inverseDirection.x, playerDirection.y);
				}
					
				// The last coordinate is updated before moving, so the next turn measures only the
				// new step.
				_playerLastCoordinate = playerCoordinate;

				MoveTo(moveDirection);
			}
		}
	}

	public override void OnExit ()
	{
		// Acts only while the projector is shown, so a spotlight that is already off isn't tweened
		// out again.
		if(projector.isActiveAndEnabled)
		{
			projector.gameObject.SetActive (false);
			lightShaft.TweenOut ();
		}
	}

	protected override void OnInitialized () {
		base.OnInitialized();

		_coordinate = PuzzleTilesManager.instance.GetCoordinateFromPosition(transform.position);
		_playerLastCoordinate = LevelManager.currentLevelData.board.playerCoordinate;

		projectorRadius = projector.ShadowSize * 0.5f;

		// The int overload of Random.Range excludes its maximum, so alphaTime is 1 or 2 seconds;
		// the flicker period is a float between 0.6 and 1.
		alphaTime = Random.Range(1, 3);
		alphaFlicker = Random.Range(0.6f, 1f);

		shadowCoords[0] = new ShadowCoord(this, Vector3.right);
		shadowCoords[1] = new ShadowCoord(this, Vector3.left);
		shadowCoords[2] = new ShadowCoord(this, Vector3.forward);
		shadowCoords[3] = new ShadowCoord(this, Vector3.back);

		if(!_data.isActive)
			_assetModel.gameObject.SetActive(false);
		else
			SpotlightManager.instance.RegisterSpotlight(this);

		// The projector samples one cell of a sheet five cells wide and two tall, chosen by
		// spotlightId, and the negative width flips that cell horizontally. Example: id 7 gives
		// column 2 and row 1, so uvx is 0.6 and uvy is 0.
		float uvx = 0.2f + (_data.spotlightId % 5) * 0.2f;
		float uvy = 0.5f - Mathf.Floor(_data.spotlightId / 5) * 0.5f;
		projector.UVRect = new Rect(uvx, uvy, -0.2f, 0.5f);
		projector.ShadowColor = PuzzleEnvironmentManager.instance.environment.spotlightColor;

		// Only spotlights with a nonzero starting rotation ever rotate when they move.
		if(_data.spotlightRotation > 0)
		{
			_shouldRotate = true;
			SetRotation();
		}
	}

	protected override void OnActivated (bool initialState = false) {
		base.OnActivated(initialState);

		// Resetting the player coordinate here means the first move after activation reacts only
		// to steps made from now on.
		_playerLastCoordinate = LevelManager.currentLevelData.board.playerCoordinate;

		_assetModel.gameObject.SetActive(true);
		projector.gameObject.SetActive(true);
		lightShaft.Show ();
		lightShaft.PreOrient ();
		lightShaft.Orient (projectorRadius, 1f);
		lightShaft.TweenIn ();

		SpotlightManager.instance.RegisterSpotlight(this);
	}

	protected override void OnDeactivated (bool initialState = false) {
		base.OnDeactivated(initialState);
		
		// While a move is animating, turning off is left to OnUpdate, which calls TurnOff after
		// the move if moveDidActivate is set.
		if(!move)
			TurnOff();
	}

	void TurnOff()
	{
		_assetModel.gameObject.SetActive(false);
		projector.gameObject.SetActive(false);

		SpotlightManager.instance.UnregisterSpotlight(this);
		lightShaft.TweenOut ();
	}

	void MoveTo(PuzzleCoordinate delta)
	{
		// The grid coordinate changes immediately and only the visual position animates
		// afterwards, so dock checks and snapshots see the new tile at once.
		_coordinate = _coordinate.Add(delta);

		moveOrigin = transform.localPosition;
		moveTarget = SpotlightManager.instance.GetPositionFromCoordinate(_coordinate);

		float distance = (moveTarget - moveOrigin).magnitude;

		//interpolate duration
		float blendAmount = Mathf.InverseLerp(3*0.75f, 3*2.25f, distance);

		move = true;
		moveStartTime = Time.time;
		moveEndTime = moveStartTime + Mathf.Lerp(0.3f, 0.6f, blendAmount);
		moveDidActivate = false;
		
		lightShaft.PreOrient();

		if(_shouldRotate)
		{
			// A positive x or y step counts as clockwise and lowers the rotation step, which wraps
			// within 1 to 8. Example: at rotation 1 a step of (1,0) gives 0, which wraps to 8.
			bool isClockwise = (delta.x > 0 || delta.y > 0);

			_data.SetSpotlightRotation (_data.spotlightRotation + (isClockwise ? -1 : 1));

			if(isClockwise && _data.spotlightRotation < 1)
				_data.SetSpotlightRotation(8);
			else if(!isClockwise && _data.spotlightRotation > 8)
				_data.SetSpotlightRotation(1);

			startRotation = projector.transform.rotation;
			targetRotation = GetTargetRotation();
		}

		CheckTileActivation(this.coordinate);
	}

	void CheckInitialActivation(PuzzleCoordinate coordinate)
	{
		PuzzleTile tile = PuzzleTilesManager.instance.GetTile(coordinate);

		if(tile)
		{
			if(tile.data.type == PuzzleTileType.SpotlightDock)
			{
				SpotlightDock entity = tile.assignedEntity as SpotlightDock;
				if(entity.ShouldActivate())
				{
					_dock = tile.assignedEntity as SpotlightDock;
					_dock.Activate(true, false);
					_dock.ResetJustActiveMachines();
				}
			}

			ApplyShadowReceivers(PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate), projectorRadius, true);
		}

		if(!data.isActive)
		{
			projector.gameObject.SetActive(false);
			lightShaft.Hide ();
		}
		else
		{
			projector.gameObject.SetActive(true);
			lightShaft.Show ();
			lightShaft.PreOrient();
			lightShaft.Orient (projectorRadius, 1f);
		}
	}

	public void CheckTileActivation(PuzzleCoordinate coordinate)
	{
		PuzzleTile tile = PuzzleTilesManager.instance.GetTile(coordinate);

		if(tile)
		{
			if(tile.data.type == PuzzleTileType.SpotlightDock)
			{
				SpotlightDock entity = tile.assignedEntity as SpotlightDock;

				if(!entity.data.isActive && entity.ShouldActivate() && entity.data.spotlightRotation == this._data.spotlightRotation && entity.data.spotlightId == this._data.spotlightId) //so we know what spotlight causes the activation of this SpotlightDock
				{
					// Docking needs the dock to be inactive and to match this spotlight's rotation
					// and id. The spotlight then deactivates itself, and TurnOff waits until the
					// move animation ends.
					moveDidActivate = true;
					_dock = entity;

					_dock.Activate(false, true);
					_data.SetActive(false);
					UpdateState(false);
				}
			}
		}
	}

	Quaternion GetTargetRotation()
	{
		// Each rotation step is 45 degrees about the vertical axis, with step 1 at 0 degrees; step
		// 3 gives 90 and step 8 gives 315.
		return Quaternion.Euler(0, (_data.spotlightRotation-1)*45, 0);
	}

	void SetRotation()
	{
		projector.transform.rotation = GetTargetRotation();
	}

	void Update()
	{
		// Per-frame work runs only while the light shaft object is active.
		if(lightShaft.gameObject.activeSelf)
		{
			OnUpdate();
		}	
	}

	void OnUpdate () {
		float time = Time.time;

		// Alpha.
		float alpha = Mathf.PingPong(time, alphaTime) / alphaTime;
		float alphaTwo = Mathf.PingPong(time, alphaFlicker) / alphaFlicker;
		// Opacity multiplies a slow swing from 0.6 to 0.3 by a faster flicker factor from 0.8 to
		// 1, so it stays between 0.24 and 0.6.
		projector.ShadowOpacity = Mathf.Lerp(0.6f, 0.3f, alpha) * Mathf.Lerp (0.8f, 1, alphaTwo);

		// Move.
		if(move)
		{
			// InverseLerp clamps to 0..1, so the move ends on the first frame at or past
			// moveEndTime. Position and rotation follow the eased value, while the light shaft
			// receives the raw one.
			float lerp = Mathf.InverseLerp(moveStartTime, moveEndTime, time);
			float easedLerp = moveEasing.Evaluate(lerp);
			transform.localPosition = Vector3.Lerp(moveOrigin, moveTarget, easedLerp);

			if(_shouldRotate)
			{
				projector.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, easedLerp);
			}

			lightShaft.Orient(projectorRadius, lerp);

			ApplyShadowReceivers(transform.localPosition, projectorRadius, false);
			
			if(lerp >= 1)
			{
				move = false;

				if(moveDidActivate)
				{
					TurnOff();
				}
			}
		}

		if(lightShaft.isActiveAndEnabled)
		{
			lightShaft.DoUpdate (time);

			if(levelPreparing)
				lightShaft.Orient (projectorRadius, 1f);
		}
	}

	void ApplyShadowReceivers(Vector3 position, float radius, bool forceUpdate)
	{
		// Probes are checked in order, and the first one whose tile changed forces every later
		// probe to refresh. After the loop every probe holds its current tile, and receivers are
		// marked dirty at most once per call; with forceUpdate the first probe always reports a
		// change.
		int shadowCoordslen = shadowCoords.Length;
		for(int i = 0; i < shadowCoordslen; i++)
		{
			if(shadowCoords[i].Update(position, radius, forceUpdate))
			{
				// If the first dir has changed, then update other following indexes.
				for(int j = i+1; j < shadowCoordslen; j++)
				{
					shadowCoords[j].Update(position, radius, true);
				}

				SpotlightManager.instance.SetReceiversDirty ();

				break;
			}
		}
	}

	/// <summary>
	/// Samples the tile under one edge of the shadow and keeps it, so a change can be detected
	/// between calls.
	/// </summary>
	public class ShadowCoord
	{
		public Spotlight source;
		public Vector3 direction;

		public PuzzleCoordinate oldCoord;
		public PuzzleCoordinate newCoord;

		public ShadowCoord(Spotlight source, Vector3 direction)
		{
			this.source = source;
			this.direction = direction;

			this.oldCoord = new PuzzleCoordinate();
			this.newCoord = new PuzzleCoordinate();
		}

		public bool Update(Vector3 position, float size, bool forceUpdate)
		{
			// Returns true when the sampled tile differs from the stored one or an update is
			// forced, and in that case stores the new tile in oldCoord.
			newCoord = PuzzleTilesManager.instance.GetCoordinateFromPosition(position + direction*size, ref newCoord);

			if(!newCoord.Equals(oldCoord) || forceUpdate)
			{
				oldCoord.Set(newCoord);
				return true;
			}

	        return false;
		}
	}
}
