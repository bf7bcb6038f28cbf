/*
 * Base for each puzzle piece placed on a tile. It holds the entity's data and tile, spawns a
 * pooled model for it and exposes hooks the puzzle managers call. Initialize runs SetProperties,
 * CreateModel and ProcessDecals in that order. CreateModel ends by calling OnInitialized, where
 * subclasses set up against the finished model. Calls on the model's definition are guarded
 * because a model may lack one, and CreateModel warns about that except for walls.
 */
using UnityEngine;
using DG.Tweening;
using Malee.Hive.Linq;
using Malee.Hive.Util;

public class PuzzleEntity : GameBehaviour
{
	#region Fields

	protected float _glowValue;

	public Transform child;

	protected PuzzleEntityData _data;
	protected Transform _assetModel;
	protected AssetModelDefinition _assetDefinition;
	protected Transform _rotatorChild;
	protected BoxCollider _collider;
	protected PuzzleTile _assignedTile;
	protected EntityAnimator _animator;
	protected PuzzleEntityDecals _decals;
	protected AssetSplashPlane _assetSplashPlane;
	protected Bounds _bounds;
	private PuzzleLocationAsset _locationAsset;

	#endregion

	#region Properties

	public Transform assetModel 
	{ 
		get { return _assetModel; } 
	}

	public AssetModelDefinition assetDefinition
	{
		get { return _assetDefinition; }
	}

	public AssetSplashPlane assetSplashPlane
	{
		get { return _assetSplashPlane; }
	}

	public Transform rotatorChild
	{
		get { return _rotatorChild; }
	}

	public PuzzleTile assignedTile 
	{ 
		get { return _assignedTile; }
	}

	public EntityAnimator animator 
	{ 
		get { return _animator; }
	}

	public PuzzleEntityDecals decals
	{
		get { return _decals; }
	}

	public BoxCollider collider
	{
		get { return _collider; }
	}

	public Bounds bounds
	{
		get { return _bounds; }
	}

	public PuzzleEntityData data 
	{ 
		get{ return _data; }
	}

	#endregion

	#region Puzzle Manager

	protected virtual void OnDespawned()
	{	
		// Returns the model to the pool and drops the reference, so a second call does nothing.
		if(_assetModel != null)
		{
			PuzzleManager.instance.pool.Despawn(_assetModel);
			_assetModel = null;
		}
	}

	#endregion

	#region Public 

	public virtual void Initialize(PuzzleEntityData data, PuzzleTile tile)
	{
		_data = data;
		_assignedTile = tile;

		// SetProperties must come first: it reads data for the name and fetches the animator that
		// OnInitialized later initializes. ProcessDecals needs the model that CreateModel spawned.
		SetProperties();

		CreateModel();

		ProcessDecals();
	}

	public virtual void OnInitialState() 
	{

	}

	public virtual void OnAfterState()
	{

	}

	public virtual void ExecuteTurn() 
	{

	}

	public virtual void EndTurn() 
	{
	
	}

	public virtual void MovementComplete()
	{

	}

	public virtual void Highlight(float brightness, Color color)
	{
		if(_assetDefinition)
		{
			_assetDefinition.Highlight(brightness, color);
		}
	}

	public virtual void Unhighlight(float brightness, Color color)
	{
		if(_assetDefinition)
		{
			_assetDefinition.Unhighlight(brightness, color);
		}
	}

	public virtual void Ascend()
	{
		// Raises the child back to local height 0 after a short delay; Descend first kills the
		// child's tweens, then sinks it to -0.2.
		child.DOLocalMoveY(0f, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.05f);
	}

	public virtual void Descend()
	{
		DOTween.Kill(child);
		child.DOLocalMoveY(-0.2f, 0.25f).SetEase(Ease.OutQuad);
	}

	public virtual void StartGlow()
	{
		if(_assetDefinition)
		{
			_assetDefinition.StartGlow(_glowValue, PuzzleGlobals.TILE_HIGHLIGHT_WHITE, 1.2f);
		}
	}

	public virtual void StopGlow()
	{
		if(_assetDefinition)
		{
			_assetDefinition.StopGlow();
		}
	}

	public virtual Vector3 GetShootTarget()
	{
		// Aims at the BoxCollider's bounds centre, or at the bounds of the whole object when there
		// is no collider.
		return _collider ? _collider.bounds.center : gameObject.GetObjectBounds().center;
	}

	public virtual Vector3 GetHitPoint(Vector3 raycastHit, bool missedShot = false)
	{
		return raycastHit;
	}

	public virtual void Reset(PuzzleEntityData entityData)
	{
		// Restores the active flag and state from the snapshot and stops tweens on this transform
		// so none moves it afterwards. It then snaps the entity back onto its tile's position.
		_data.SetActive(entityData.isActive);
		_data.SetState(entityData.state);

		DOTween.Kill(transform);
		transform.position = PuzzleTilesManager.instance.GetPositionFromCoordinate(_assignedTile.data.coordinate);
		ToggleSplashPlane(true);
	}

	public virtual void OnItemAdded()
	{

	}

	public virtual void OnItemRemoved()
	{

	}

	public virtual void OnExit()
	{

	}

	#endregion

	public void AssignTile(PuzzleTile tile)
	{
		_assignedTile = tile;
	}

	public void Remove()
	{
		// OnDeath runs before the splash plane is disabled and the entity is returned to the pool.
		OnDeath();
		ToggleSplashPlane(false);
		PuzzleManager.instance.pool.Despawn(transform);
	}

	public void MoveTo(Vector3 position)
	{
		transform.position = position;
	}

	public void Unload()
	{
		if(_assetDefinition)
		{
			_assetDefinition.Unload();
			_assetDefinition = null;
		}

		_assetModel = null;
		_assignedTile = null;
	}

	public virtual void ToggleSplashPlane(bool enabled)
	{
		if(_assetSplashPlane)
		{
			_assetSplashPlane.enabled = enabled;
		}
	}

	protected virtual void SetProperties()
	{
		name = data.type + " - " + data.id;

		_glowValue = 0.25f;
		_collider = GetComponent<BoxCollider>();		
		_animator = GetComponent<EntityAnimator>();
	}

	protected virtual void CreateModel()
	{
		// Nothing is spawned, and OnInitialized never runs, when the location has no category for
		// this type or the category yields no asset.
		var category = PuzzleLocationsManager.instance.currentLocation.GetCategory(_data.type);
		if(category != null)
		{
			_locationAsset = GetLocationAsset(category);
			if(_locationAsset != null)
			{
				_assetModel = PuzzleManager.instance.pool.Spawn(_locationAsset.model, child);
				_assetModel.localPosition = Vector3.zero;
				_assetModel.localScale = Vector3.one;
				_assetModel.gameObject.layer = gameObject.layer;
				_assetDefinition = _assetModel.GetComponent<AssetModelDefinition>();
				
				if(data.type != PuzzleTileType.Wall && !_assetDefinition)
				{
					Debug.LogWarning(_assetModel + " does not have an AssetModelDefinition Component!");
				}

				var model = _assetModel.localEulerAngles;
				// Only the yaw is replaced, with the value from GetLocationAssetRotation.
				model.y = GetLocationAssetRotation();
				_assetModel.localEulerAngles = model;

				_bounds = PuzzleHelper.GetBounds(gameObject);
				_assetSplashPlane = GetComponentInChildren<AssetSplashPlane>();
				
				// Sets the layer through the model's whole hierarchy so every child shares the
				// entity's layer.
				ChangeEntityLayer(_assetModel, gameObject.layer);

				OnInitialized();
			}
		} 
	}

	private void ProcessDecals() 
	{
		_decals = _assetModel.GetComponentInChildren<PuzzleEntityDecals>();
		if(_decals) 
		{
			// Decals are applied at the tile coordinate only when the model is active and a tile
			// is assigned; otherwise the decal object is switched off.
			if(_assetModel.gameObject.activeSelf && _assignedTile)
			{
				_decals.ApplyDecals(_assignedTile.data.coordinate);
			}
			else
			{
				_decals.gameObject.SetActive(false);
			}
		}
	}

	protected virtual PuzzleLocationAsset GetLocationAsset(PuzzleLocationCategory category)
	{
		return category.GetRandomAsset();
	}

	protected virtual float GetLocationAssetRotation()
	{
		return _locationAsset.GetRandomRotation();
	}

	protected virtual void OnInitialized()
	{
		// By default the model itself is the rotator. Overrides need to call base to keep the
		// animator initialized.
		_rotatorChild = _assetModel;

		if(_animator != null)
		{
			_animator.Initialize();
		}
	}

	protected virtual void OnDeath()
	{

	}

	private void ChangeEntityLayer(Transform target, int layer)
	{
		target.gameObject.layer = layer;
		foreach(Transform child in target)
		{
			ChangeEntityLayer(child, layer);
		}
	}

	public override string ToString()
	{
		return name;
	}
}
