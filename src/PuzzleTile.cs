/*
 * A tile on the puzzle board. Initialize builds its stack model from the current location's
 * prefab, hides parts according to the tile type and applies decals. After that the board drives
 * it through the ready callbacks, player walk events, delayed highlight coroutines and the exit
 * fall. The tile holds at most one entity and one item, and it passes lifecycle, ascend/descend
 * and highlight calls on to them. Descend and Ascend set _descended, which the highlight routines
 * read to decide whether to lift the tile again. Once AnimateExitFall sets _exiting, both of those
 * methods do nothing.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PuzzleTile : GameBehaviour {

	/// <summary>
	/// The transform that ascend, descend and the exit fall move. The pooled stack model is spawned
	/// under it.
	/// </summary>
	public Transform child;

	/// <summary>
	/// True after Descend has lowered child to local y -0.2. UnhighlightInternal reads it so that
	/// it only calls Ascend on tiles that are actually lowered.
	/// </summary>
	private bool _descended;

	/// <summary>
	/// Set by AnimateExitFall so that later Ascend/Descend calls don't start tweens that fight the
	/// fall. Only SetProperties clears it again.
	/// </summary>
	private bool _exiting;

	private PuzzleTileData _data;
	private PuzzleTileDecals _decals;

	private BoxCollider _boxCollider;

	private Transform _assetModel;
	private Transform _stackBase;
	private Transform _stackTop;
	/// <summary>
	/// Created the first time AnimateExitFall runs and reused on later calls.
	/// </summary>
	private Transform _exitContainer;

	private MeshHighlight _highlight;

	private PuzzleEntity _assignedEntity;
	private PuzzleEntity _assignedItem;

	/// <summary>
	/// The coroutine handles are kept so that a new Highlight or Unhighlight call can stop the
	/// routine that is still waiting on its delay.
	/// </summary>
	private Coroutine _highlightRoutine;
	private Coroutine _unhighlightRoutine;

	/// <summary>
	/// Taken from the chosen stack top in CreateModel. It keeps its default value when the location
	/// has no stack prefab.
	/// </summary>
	private Bounds _bounds;

	public PuzzleTileData data { get { return _data; } }
	public PuzzleTileDecals decals { get { return _decals; } }
	public PuzzleEntity assignedEntity { get { return _assignedEntity; } }
	public PuzzleEntity assignedItem { get { return _assignedItem; } }
	public Bounds bounds { get { return _bounds; } }

	public enum HighlightType {
		None,
		Path,
		PathFinal,
		GrabPlayer,
		GrabBlocker,
		GrabMiddle,
		Dim,
		Tutorial,
		TutorialInvalid
	}
	public enum HighlightAnimation {
		None,
		Default,
		Distance,
		Tutorial
	}

	/// <summary>
	/// The order matters. SetProperties fetches the collider that ProcessTypes may disable, and
	/// CreateModel sets _assetModel and _stackTop, which both later steps dereference.
	/// </summary>
	public void Initialize(PuzzleTileData data) {
		_data = data;
		SetProperties();
		CreateModel();
		ProcessTypes();
		ProcessDecals();
	}

	/// <summary>
	/// This is the first of two passes over the board, with AfterBoardReady as the second. In each
	/// pass the entity is told before the item.
	/// </summary>
	public void BoardReady() {
		if (HasEntity()) {
			_assignedEntity.OnInitialState();
		}
		if (HasItem()) {
			_assignedItem.OnInitialState();
		}
	}

	public void AfterBoardReady() {
		if (HasEntity()) {
			_assignedEntity.OnAfterState();
		}
		if (HasItem()) {
			_assignedItem.OnAfterState();
		}
	}

	/// <summary>
	/// Replaces the data and drops both references without telling the old entity or item. The
	/// caller has to assign them again afterwards.
	/// </summary>
	public void UpdateTile(PuzzleTileData data) {
		_data = data;
		_assignedEntity = null;
		_assignedItem = null;
	}

	public void UpdateItem(PuzzleTileData data) {
		_data = data;
		_assignedEntity = null;
		_assignedItem = null;
	}

	/// <summary>
	/// The model starts 20 units below and rises over TILE_SPEED after a random delay of 0.05 to
	/// 0.35 s. The entity's model uses the same delay so the two arrive together, but the item is
	/// not moved.
	/// </summary>
	public void AnimateIn() {
		float delay = Random.Range(0.05f, 0.35f);
		float time = PuzzleGlobals.TILE_SPEED;
		Vector3 offset = Vector3.up * -20f;

		_assetModel.localPosition = offset;
		_assetModel.DOLocalMove(Vector3.zero, time).SetEase(Ease.OutQuad).SetDelay(delay);

		if (HasEntity()) {
			_assignedEntity.assetModel.localPosition = offset;
			_assignedEntity.assetModel.DOLocalMove(Vector3.zero, time).SetEase(Ease.OutQuad).SetDelay(delay);
		}
	}

	/// <summary>
	/// Passing null empties the slot without calling AssignTile, and the previous entity is not
	/// informed.
	/// </summary>
	public void AssignEntity(PuzzleEntity entity) {
		_assignedEntity = entity;

		if (_assignedEntity != null) {
			_assignedEntity.AssignTile(this);
		}
	}

	public bool HasEntity() {
		return (_assignedEntity != null);
	}

	public void AssignItem(PuzzleEntity item) {
		_assignedItem = item;

		if (_assignedItem != null) {
			_assignedItem.AssignTile(this);
		}
	}

	public bool HasItem() {
		return (_assignedItem != null);
	}

	public void OnItemAdded() {
		if (HasEntity()) {
			_assignedEntity.OnItemAdded();
		}
	}

	public void OnItemRemoved() {
		if (HasEntity()) {
			_assignedEntity.OnItemRemoved();
		}
	}

	/// <summary>
	/// Moves the model, entity, item and any active token into a container under child, so the fall
	/// carries all of them. DOKill cancels running ascend/descend tweens first, and the opposite
	/// 10-unit offsets on child and container shift the container back toward the height child had.
	/// </summary>
	public void AnimateExitFall(float delay) {
		_exiting = true;

		if (!_exitContainer) {
			_exitContainer = new GameObject().transform;
			_exitContainer.SetParent(child, false);
			_exitContainer.localPosition = _assetModel.localPosition;
			_exitContainer.localScale = Vector3.one;
			_exitContainer.localRotation = Quaternion.identity;
		}

		_assetModel.SetParent(_exitContainer, true);
		child.DOKill(false);
		child.localRotation = Quaternion.identity;
		child.localPosition = Vector3.down * 10f;
		_exitContainer.DOKill(false);
		_exitContainer.localPosition = Vector3.up * 10f;

		if (assignedEntity) {
			assignedEntity.transform.SetParent(_exitContainer, true);
			assignedEntity.OnExit();
		}

		if (assignedItem) {
			assignedItem.transform.SetParent(_exitContainer, true);
			assignedItem.OnExit();
		}

		FloatingToken token = PuzzleEntitiesManager.instance.GetToken(data.coordinate);

		if (token && token.gameObject.activeSelf) {
			token.transform.SetParent(_exitContainer, true);
			token.OnExit();
		}

		// This is captured before the shudder, so the fall ends 40 units below the pre-shudder
		// position, not below the raised one.
		Vector3 finalPosition = child.position;
		finalPosition.y -= 40f;
		float fallTime = Random.Range(1f, 2f);
		// A value from 1 to 2 times 0.1, so the upward shudder lasts 0.1 to 0.2 s and the 1 to 2 s
		// fall follows it.
		float shudderTime = Random.Range(1f, 2f) * 0.1f;
		float shudderAmount = Random.Range(0.3f, 1f);

		child.DOMove(child.position + (Vector3.up * shudderAmount), shudderTime).SetEase(Ease.InOutCubic).SetDelay(delay).OnComplete(()=>{
			child.DOMove(finalPosition, fallTime).SetEase(Ease.InCubic);
		});
	}

	/// <summary>
	/// Stops a highlight that is still pending. Coroutines can't start on an inactive object, so in
	/// that case nothing happens and the old handle stays stored.
	/// </summary>
	public void Highlight(HighlightType type, float delay = 0f) {
		if (_highlightRoutine != null) {
			StopCoroutine(_highlightRoutine);
		}

		if (gameObject.activeSelf && gameObject.activeInHierarchy) {
			_highlightRoutine = StartCoroutine(HighlightInternal(type, delay));
		}
	}
	
	public void Unhighlight(float delay = 0) {
		if (_unhighlightRoutine != null) {
			StopCoroutine(_unhighlightRoutine);
		}

		if (gameObject.activeSelf && gameObject.activeInHierarchy) {
			_unhighlightRoutine = StartCoroutine(UnhighlightInternal(delay));
		}
	}

	/// <summary>
	/// Tweens child back to local y 0 after 0.05 s and passes the call on to the entity and the
	/// item.
	/// </summary>
	public void Ascend() {
		if (_exiting) {
			return;
		}

		_descended = false;

		child.DOLocalMoveY(0f, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.05f);

		if (HasEntity()) {
			_assignedEntity.Ascend();
		}

		if (HasItem()) {
			_assignedItem.Ascend();
		}
	}

	public void Descend() {
		if (_exiting) {
			return;
		}

		_descended = true;

		// Running tweens are killed first so that a pending ascend can't overwrite the 0.2-unit
		// drop.
		child.DOKill();
		child.DOLocalMoveY(-0.2f, 0.25f).SetEase(Ease.OutQuad);

		if (HasEntity()) {
			_assignedEntity.Descend();
		}

		if (HasItem()) {
			_assignedItem.Descend();
		}
	}

	/// <summary>
	/// An empty tile sinks together with the player. A walkable entity gets the event and the
	/// player is raised. An elevator, gate or spike trap raises the player without telling its
	/// entity, and any other entity changes nothing.
	/// </summary>
	public void OnPlayerWalkedOn() {
		if (HasEntity()) {
			IWalkableEntity walkableEntity = _assignedEntity as IWalkableEntity;

			if (walkableEntity != null) {
				walkableEntity.OnPlayerWalkedOn();
				PuzzleEntitiesManager.instance.player.Ascend();
			} else if (_data.type == PuzzleTileType.Elevator || _data.type == PuzzleTileType.Gate || _data.type == PuzzleTileType.SpikeTrap) {
				PuzzleEntitiesManager.instance.player.Ascend();
			}
		} else {
			Descend();
			PuzzleEntitiesManager.instance.player.Descend();
		}
	}

	/// <summary>
	/// Only an empty tile rises again here, matching the sink in OnPlayerWalkedOn. Walkable
	/// entities just get the event.
	/// </summary>
	public void OnPlayerWalkedOff() {
		if (HasEntity()) {
			IWalkableEntity walkableEntity = _assignedEntity as IWalkableEntity;

			if (walkableEntity != null) {
				walkableEntity.OnPlayerWalkedOff();
			}
		} else {
			Ascend();
		}
	}

	/// <summary>
	/// Lifts child back to local y 0, leaving the entity, the item and _exiting untouched.
	/// </summary>
	public void ResetTile() {
		_descended = false;
		child.DOLocalMoveY(0f, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.05f);
	}

	public void ResetPiece(PuzzleTileData tileData, PuzzleEntityData entityData) {
		// When the tile type changes, a new entity is spawned for this tile and replaces the
		// reference if the spawn returns one. When the type is the same, the existing entity is
		// reset in place.
		if (_data.type != tileData.type) {
			_data = tileData;
			PuzzleEntity entity = PuzzleEntitiesManager.instance.SpawnEntity(entityData, this);

			if (entity != null) {
				AssignEntity(entity);
			}
		} else {
			if (HasEntity()) {
				_assignedEntity.Reset(entityData);
			}
		}
	}

	/// <summary>
	/// Null itemData leaves the current item as it is. A MovableBlocker is looked up by id and
	/// reused, and it is first removed from the item slot of the tile it sits on, so GetEntity must
	/// return an entity whose assignedTile is set. Other item types are spawned fresh.
	/// </summary>
	public void ResetItem(PuzzleEntityData itemData) {
		if (itemData != null) {
			if (_assignedItem == null) {
				PuzzleEntity newItem;

				if (itemData.type == PuzzleTileType.MovableBlocker) {
					newItem = PuzzleEntitiesManager.instance.GetEntity(itemData.id);

					if (newItem.assignedTile != this) {
						newItem.assignedTile.AssignItem(null);
					}

					AssignItem(newItem);
					_assignedItem.Reset(itemData);
				} else {
					newItem = PuzzleEntitiesManager.instance.SpawnItem(itemData, this);
					AssignItem(newItem);
				}
			} else {
				_assignedItem.Reset(itemData);
			}
		}
	}

	public void Unload() {

	}
	
	public void DeactivateDecals() {
		if (_decals) {
			_decals.gameObject.SetActive(false);
		}
	}

	private void SetProperties() {
		// For example, coordinate (3,5) gives the name "[Tile] 3,5".
		this.name = "[Tile] " + _data.coordinate.x + "," + _data.coordinate.y;
		_descended = false;
		_exiting = false;
		_boxCollider = GetComponent<BoxCollider>();
	}

	/// <summary>
	/// The model is spawned from the pool under child and gets the tile's own layer. Later steps in
	/// Initialize dereference _assetModel and _stackTop, so the location needs a stack prefab.
	/// </summary>
	private void CreateModel() {
		Transform assetModelPrefab = PuzzleLocationsManager.instance.currentLocation.references.stack;

		if (assetModelPrefab != null) {
			_assetModel = PuzzleManager.instance.pool.Spawn(assetModelPrefab, child);
			_assetModel.localPosition = Vector3.zero;
			_assetModel.localScale = Vector3.one;
			_assetModel.gameObject.layer = gameObject.layer;

			_stackBase = _assetModel.FindChild("StackBase");
			_stackTop = GetRandomStackTop();
			_stackTop.localEulerAngles = GetRandomStackTopRotation();

			// The highlight and the bounds both use the randomly chosen stack top, not the whole
			// model.
			_highlight = new MeshHighlight(_stackTop.GetComponentInChildren<MeshRenderer>());
			_bounds = PuzzleHelper.GetBounds(_stackTop.gameObject);
		}
	}

	/// <summary>
	/// Returns the single StackTop child when there is no StackTops group. With a group of three,
	/// the integer Random.Range(0, 3) picks index 0, 1 or 2; that top is activated and the other
	/// two are deactivated.
	/// </summary>
	private Transform GetRandomStackTop() {
		Transform stackTop = null;
		Transform stackTopsParent = _assetModel.FindChild("StackTops");

		if (stackTopsParent == null) {
			stackTop = _assetModel.FindChild("StackTop");
		} else {
			// Only direct children of StackTops are candidates, so each variant keeps its own nested
			// parts. StackTops needs at least one child, or the index lookup below throws.
			List<Transform> stackTops = new List<Transform>();
			foreach (Transform top in stackTopsParent) {
				stackTops.Add(top);
			}

			int randomStackIndex = Random.Range(0, stackTops.Count);

			stackTop = stackTops[randomStackIndex];

			foreach (Transform t in stackTops) {
				if (t == stackTop) {
					t.gameObject.SetActive(true);
				}
				else {
					t.gameObject.SetActive(false);
				}
			}
		}

		return stackTop;
	}

	private Vector3 GetRandomStackTopRotation() {
		Vector3 angles = Vector3.zero;
		List<float> randomValues = new List<float>();
		randomValues.Add(0f);
		randomValues.Add(90f);
		randomValues.Add(180f);
		randomValues.Add(270f);

		// The integer Random.Range excludes its upper bound, so indices 0 to 3 select one of the
		// four quarter turns.
		float rotationY = randomValues[Random.Range(0, randomValues.Count)];
		angles = new Vector3(0f, rotationY, 0f);

		return angles;
	}

	/// <summary>
	/// Pad, trap, gate and dock tiles hide only the stack top. Falling paths and elevators hide the
	/// whole model, and a hole also disables its collider so physics queries no longer hit it.
	/// Other types keep the full model.
	/// </summary>
	private void ProcessTypes() {
		switch (_data.type) {
		case PuzzleTileType.PressurePad:
		case PuzzleTileType.SpikeTrap:
		case PuzzleTileType.Gate:
		case PuzzleTileType.SpotlightDock:
			_stackTop.gameObject.SetActive(false);
			break;
		case PuzzleTileType.FallingPath:
		case PuzzleTileType.Elevator:
			_assetModel.gameObject.SetActive(false);
			break;
		case PuzzleTileType.Hole:
			_assetModel.gameObject.SetActive(false);
			_boxCollider.enabled = false;
			break;
		}
	}

	private void ProcessDecals() {
		_decals = _assetModel.GetComponentInChildren<PuzzleTileDecals>();

		if (_decals) {
			// Decals are applied only when both the model and the top are active themselves.
			// Otherwise the decal object is hidden.
			if (_assetModel.gameObject.activeSelf && _stackTop.gameObject.activeSelf) {
				_decals.ApplyDecals(_data.coordinate);
			} else {
				_decals.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Brightness is worked out before the delay, using the world read at the start. For example,
	/// Path on a pressure pad in Madagascar gives 0.4 × 0.35 = 0.14, then × 0.75 = 0.105. None
	/// stays at 0 with white.
	/// </summary>
	private System.Collections.IEnumerator HighlightInternal(HighlightType type, float delay) {
		Color color = Color.white;
		float brightness = 0f;
		World world = ApplicationGlobals.isLevelEditor ? ApplicationGlobals.levelEditorWorld : LevelManager.currentLevel.world;

		switch (type) {
		case HighlightType.Path:
			color = PuzzleGlobals.TILE_HIGHLIGHT_WHITE;
			brightness = 0.4f;
			break;
		case HighlightType.PathFinal:
			color = PuzzleGlobals.TILE_HIGHLIGHT_WHITE;
			brightness = 0.6f;
			break;
		case HighlightType.GrabPlayer:
			color = PuzzleGlobals.TILE_HIGHLIGHT_WHITE;
			brightness = 0.4f;
			break;
		case HighlightType.GrabBlocker:
			color = (world == World.Madagascar || world == World.None || world == World.MadagascarDark) ? PuzzleGlobals.TILE_HIGHLIGHT_BLOCKER_MADAGASCAR : PuzzleGlobals.TILE_HIGHLIGHT_BLOCKER_SCOTLAND;
			brightness = 0.65f;
			break;
		case HighlightType.GrabMiddle:
			color = PuzzleGlobals.TILE_HIGHLIGHT_WHITE;
			brightness = 0f;
			break;
		case HighlightType.Dim:
			color = PuzzleGlobals.TILE_HIGHLIGHT_WHITE;
			brightness = (world == World.Madagascar || world == World.None) ? -0.4f : ((world == World.MadagascarDark) ? -0.3f : -0.2f);
			break;
		case HighlightType.Tutorial:
			color = PuzzleGlobals.TILE_HIGHLIGHT_WHITE;
			brightness = 0.2f;
			break;
		case HighlightType.TutorialInvalid:
			color = PuzzleGlobals.TILE_HIGHLIGHT_RED;
			brightness = 0.1f;
			break;
		}

		// Only positive values get the tile-type scaling. Dim in Madagascar skips it but still
		// gets the world factor: -0.4 × 0.75 = -0.3.
		if (brightness > 0f) {
			if (_data.type == PuzzleTileType.PressurePad || _data.type == PuzzleTileType.Elevator) {
				brightness *= 0.35f;
			} else if (_data.type == PuzzleTileType.Gate) {
				brightness *= 0.65f;
			}
		}

		if (world == World.Madagascar) {
			brightness *= 0.75f;
		} else if (world == World.None) {
			brightness *= 0.6f;
		} else if (world == World.MadagascarDark) {
			brightness *= 0.6f;
		}

		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		_highlight.ApplyHighlight(brightness, color);

		if (_decals != null && _decals.combinedMeshRenderer != null) {
			_decals.Highlight(_highlight.materialBlock);
		}

		// Path highlights lower the tile unless it is already down.
		if (!_descended) {
			if (type == HighlightType.Path || type == HighlightType.PathFinal) {
				Descend();
			}
		}

		if (_assignedEntity != null) {
			_assignedEntity.Highlight(brightness, color);
		}

		// The player standing on this tile sinks with it, except under a Tutorial highlight.
		if (_data.coordinate == PuzzleEntitiesManager.instance.player.coordinate && type != HighlightType.Tutorial) {
			PuzzleEntitiesManager.instance.player.Descend();
		}
	}

	/// <summary>
	/// After the delay the highlight is cleared, and any pending highlight routine is stopped so
	/// that it can't reapply its colour afterwards.
	/// </summary>
	private System.Collections.IEnumerator UnhighlightInternal(float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		_highlight.ApplyHighlight(0f, Color.white);

		if (_decals != null && _decals.combinedMeshRenderer != null) {
			_decals.Unhighlight(_highlight.materialBlock);
		}

		if (_highlightRoutine != null) {
			StopCoroutine(_highlightRoutine);
		}

		if (_assignedEntity != null) {
			_assignedEntity.Unhighlight(0f, Color.white);
		}

		// On the player's tile, only an elevator, gate or spike trap is raised together with the
		// player. Other tile types under the player stay down, as they do after OnPlayerWalkedOn.
		if (_data.coordinate == PuzzleEntitiesManager.instance.player.coordinate) {
			if (_data.type == PuzzleTileType.Elevator || _data.type == PuzzleTileType.Gate || _data.type == PuzzleTileType.SpikeTrap) {
				if (_descended) {
					Ascend();
				}

				PuzzleEntitiesManager.instance.player.Ascend();
			}
		} else if (_descended) {
			Ascend();
		}
	}
}
