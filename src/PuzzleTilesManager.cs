/*
 * Builds and owns the grid of puzzle tiles for the current level, maps each board coordinate to a
 * spawned tile and a world position, and answers queries for rows, columns, rays and neighbours.
 * InitializeLevel must run first: GenerateTiles reads the level board, spawns tiles, entities,
 * items, tokens and spotlights, and links triggers to machines, then BoardReady notifies every
 * tile. Later calls such as ClearTile, ReplaceToHole and MoveItem change the board data in _board
 * and then bring the matching tile object in line with it. UnloadAssets releases every tile and
 * empties the lookup. Board x grows along world +x and board y grows along world -z, with the
 * whole grid centred on the origin.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleTilesManager : Singleton<PuzzleTilesManager> {
	private int _boardWidth;
	private int _boardHeight;

	private PuzzleTilesInput _input;
	private PuzzleTilesEvent _events;
	private PuzzleTilesAnimation _animations;

	/// <summary>
	/// World position of each tile centre, filled once per generation; GetPositionFromCoordinate
	/// indexes it directly, so an off-board coordinate throws instead of returning null.
	/// </summary>
	private Dictionary<PuzzleCoordinate, Vector3> _boardCoordinates;
	/// <summary>
	/// Tile lookup by coordinate; GetTile turns a missing key into null, which the neighbour and
	/// ray queries depend on.
	/// </summary>
	private Dictionary<PuzzleCoordinate, PuzzleTile> _tiles;
	private PuzzleLevelData _levelData;
	private PuzzleBoard _board;


	private MaterialPropertyBlock _materialPropertyBlock;

	public static PuzzleTilesManager instance { get { return _instance; } }
	public int boardWidth { get { return _boardWidth; } }
	public int boardHeight { get { return _boardHeight; } }

	public PuzzleTilesInput input { get { return _input; } }
	public PuzzleTilesEvent events { get { return _events; } }
	public PuzzleTilesAnimation animations { get { return _animations; } }

	public PuzzleBoard board { get { return _board; } }

	public MaterialPropertyBlock materialPropertyBlock { get { return _materialPropertyBlock; } }

	/// <summary>
	/// Every tile must exist before BoardReady runs, because it calls methods on each tile returned
	/// by GetTile.
	/// </summary>
	public void	InitializeLevel() {
		GenerateTiles();
		BoardReady();
	}

	public PuzzleTile GetTile(int x, int y) {
		return GetTile(new PuzzleCoordinate(x, y));
	}

	public PuzzleTile GetTile(PuzzleCoordinate coordinate) {
		return _tiles.ContainsKey(coordinate) == true ? _tiles[coordinate] : null;
	}

	public List<PuzzleTile> GetHorizontalTiles(int y) {
		List<PuzzleTile> tiles = new List<PuzzleTile>();

		for(var x = 0; x < _boardWidth; x++) {
			tiles.Add(GetTile(x, y));
		}

		return tiles;
	}

	/// <summary>
	/// Returns the start tile plus |numberTiles| more along row y, wrapping past either edge by
	/// adding or subtracting the width once. Example: width 5, x=3, numberTiles=3 visits x=4, then
	/// 5→0, then 6→1, giving tiles at 3,4,0,1.
	/// </summary>
	public List<PuzzleTile> GetHorizontalTiles(int x, int y, int numberTiles) {
		List<PuzzleTile> tiles = new List<PuzzleTile>();

		// A negative count walks left and a positive count walks right.
		int dir = numberTiles < 0 ? -1 : 1;
		int number = Mathf.Abs(numberTiles);

		tiles.Add(GetTile(x, y));

		for(var i = 0; i < number; i++) {
			var tempX = x + ((i + 1) * dir);

			if (tempX > _boardWidth - 1) {
				tempX -= _boardWidth;
			} else if (tempX < 0) {
				tempX = _boardWidth + tempX;
			}

			tiles.Add(GetTile(tempX, y));
		}

		return tiles;
	}

	public List<PuzzleTile> GetVerticalTiles(int x) {
		List<PuzzleTile> tiles = new List<PuzzleTile>();

		for(var y = 0; y < _boardHeight; y++) {
			tiles.Add(GetTile(x, y));
		}

		return tiles;
	}

	/// <summary>
	/// Same as the horizontal version but along column x, and a positive count steps toward smaller
	/// y. Example: height 4, y=1, numberTiles=2 gives y=0, then -1 wrapped to 3, so the tiles are
	/// at 1,0,3.
	/// </summary>
	public List<PuzzleTile> GetVerticalTiles(int x, int y, int numberTiles) {
		List<PuzzleTile> tiles = new List<PuzzleTile>();

		int dir = numberTiles < 0 ? -1 : 1;
		int number = Mathf.Abs(numberTiles);

		tiles.Add(GetTile(x, y));

		for(var i = 0; i < number; i++) {
			var tempY = y - ((i + 1) * dir);

			if (tempY > _boardHeight - 1) {
				tempY -= _boardHeight;
			} else if (tempY < 0) {
				tempY = _boardHeight + tempY;
			}

			tiles.Add(GetTile(x, tempY));
		}

		return tiles;
	}

	/// <summary>
	/// Casts a ray from startCoordinate without wrapping, excluding the start tile and stopping at
	/// the board edge or after numberTiles steps. Example: Right from x=2 on a width-6 board with
	/// numberTiles=2 gives count=min(3,2)=2 and tiles at x=3 and x=4. A direction not handled below
	/// returns an empty list.
	/// </summary>
	public List<PuzzleTile> GetDirectionTiles(PuzzleCoordinate startCoordinate, BaseTrap.EnemyAttackDirection direction, int numberTiles = 100) {
		List<PuzzleTile> tiles = new List<PuzzleTile>();
		int count = 0;
		int temp = 0;

		if (direction == BaseTrap.EnemyAttackDirection.Up) {
			// find how far towards up without wrapping
			count = Mathf.Min(startCoordinate.y, numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x, startCoordinate.y - temp - 1));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.Down) {
			// find how far towards down without wrapping
			count = Mathf.Min((_boardHeight - startCoordinate.y - 1), numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x, startCoordinate.y + temp + 1));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.Left) {
			// find how far towards left without wrapping
			count = Mathf.Min(startCoordinate.x, numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x - temp - 1, startCoordinate.y));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.Right) {
			// find how far towards right without wrapping
			count = Mathf.Min((_boardWidth - startCoordinate.x - 1), numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x + temp + 1, startCoordinate.y));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.UpLeft) {
			// find how far towards up and left without wrapping
			count = Mathf.Min(Mathf.Min(startCoordinate.x, startCoordinate.y), numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x - temp - 1, startCoordinate.y - temp - 1));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.UpRight) {
			// find how far towards up and right without wrapping
			count = Mathf.Min(Mathf.Min((_boardWidth - startCoordinate.x - 1), startCoordinate.y), numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x + temp + 1, startCoordinate.y - temp - 1));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.DownRight) {
			// find how far towards down and right without wrapping
			count = Mathf.Min(Mathf.Min((_boardWidth - startCoordinate.x - 1), (_boardHeight - startCoordinate.y - 1)), numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x + temp + 1, startCoordinate.y + temp + 1));
			}
		} else if (direction == BaseTrap.EnemyAttackDirection.DownLeft) {
			// find how far towards down and left without wrapping
			count = Mathf.Min(Mathf.Min(startCoordinate.x, (_boardHeight - startCoordinate.y - 1)), numberTiles);

			for( temp = 0; temp < count; temp++ ) {
				tiles.Add(GetTile(startCoordinate.x - temp - 1, startCoordinate.y + temp + 1));
			}
		}

		return tiles;
	}

	/// <summary>
	/// Column-major order: all y for x=0, then all y for x=1, and so on.
	/// </summary>
	public List<PuzzleTile> GetAllTiles() {
		List<PuzzleTile> tiles = new List<PuzzleTile>();

		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tiles.Add(GetTile(x, y));
			}
		}

		return tiles;
	}

	/// <summary>
	/// Checks neighbours in the order up, right, down, left, where up is y-1; off-board neighbours
	/// come back null from GetTile and are dropped, so a corner yields two tiles.
	/// </summary>
	public List<PuzzleTile> GetAdjacentTiles(PuzzleCoordinate coordinate) {
		List<PuzzleTile> tiles = new List<PuzzleTile>();

		PuzzleTile up = GetTile(coordinate.Subtract(new PuzzleCoordinate(0, 1)));
		PuzzleTile right = GetTile(coordinate.Add(new PuzzleCoordinate(1, 0)));
		PuzzleTile down = GetTile(coordinate.Add(new PuzzleCoordinate(0, 1)));
		PuzzleTile left = GetTile(coordinate.Subtract(new PuzzleCoordinate(1, 0)));

		if (up != null) {
			tiles.Add(up);
		}

		if (right != null) {
			tiles.Add(right);
		}

		if (down != null) {
			tiles.Add(down);
		}

		if (left != null) {
			tiles.Add(left);
		}

		return tiles;
	}

	public Vector3 GetPositionFromCoordinate(PuzzleCoordinate coordinate) {
		return _boardCoordinates[coordinate];
	} 

	public PuzzleCoordinate GetCoordinateFromPosition(Vector3 position) {
		int x, y;
		GetCoordinateFromPosition(position, out x, out y);
		return new PuzzleCoordinate(x, y);
	} 

	/// <summary>
	/// Overwrites the caller's coordinate in place and returns it, so no new coordinate is built.
	/// </summary>
	public PuzzleCoordinate GetCoordinateFromPosition(Vector3 position, ref PuzzleCoordinate coordinate) {
		int x, y;
		GetCoordinateFromPosition(position, out x, out y);

		coordinate.Set(x, y);

		return coordinate;
	} 

	/// <summary>
	/// Inverts the layout used in GenerateTiles: adding the padding undoes the centring, dividing
	/// by TILE_GAP and rounding picks the nearest tile, and z is negated because board y runs
	/// toward -z. Results are clamped to the board. Example: width 5 gives padding.x = 2*TILE_GAP,
	/// so world x = -2*TILE_GAP maps to x=0.
	/// </summary>
	public void GetCoordinateFromPosition(Vector3 position, out int x, out int y) {
		position += GetTilePadding();

		x = Mathf.RoundToInt(position.x / PuzzleGlobals.TILE_GAP);
		y = Mathf.RoundToInt(-position.z / PuzzleGlobals.TILE_GAP);

		if (x < 0) {
			x = 0;
		} else if (x >= _boardWidth - 1) {
			x = _boardWidth - 1;
		}
		if (y < 0) {
			y = 0;
		} else if (y >= _boardHeight - 1) {
			y = _boardHeight - 1;
		}
	}

	/// <summary>
	/// Half the span between the first and last tile centres on each axis; subtracting it centres
	/// the grid on the origin. Example: width 5 gives 2*TILE_GAP on x.
	/// </summary>
	public Vector3 GetTilePadding() {
		return new Vector3((_boardWidth - 1) * PuzzleGlobals.TILE_GAP / 2, 0, -1 * ((_boardHeight - 1) * PuzzleGlobals.TILE_GAP) / 2);
	}

	/// <summary>
	/// Removes null entries in place; i is stepped back after each removal so the element that
	/// shifts into slot i is also checked. The same list instance is returned.
	/// </summary>
	public List<PuzzleTile> CleanTilesList(List<PuzzleTile> list) {
		for(var i = 0; i < list.Count; i++) {
			if (list[i] == null) {
				list.RemoveAt(i);
				i--;
			}
		}
		return list;
	}

	/// <summary>
	/// The token is read first and written back at the end, so the tile keeps the token value it
	/// had before its piece and item were cleared.
	/// </summary>
	public void ClearTile(PuzzleTile tile, bool removePiece = true, bool removeItem = true) {
		var token = tile.data.token;

		if (removePiece == true && tile.HasEntity() == true) {
			PuzzleEntitiesManager.instance.RemoveEntity(tile.assignedEntity);
			_board.ClearPiece( tile.data.coordinate );
			tile.UpdateTile( _board.GetPieceAsTile( tile.data.coordinate ) );
		}
		if (removeItem == true && tile.HasItem() == true) {
			PuzzleEntitiesManager.instance.RemoveItem(tile.assignedItem);
			_board.ClearItem( tile.data.coordinate );
			tile.AssignItem(null);
		}

		tile.data.SetToken(token);
	}

	/// <summary>
	/// The board piece becomes a Hole only when the tile holds an entity. With removeEntity false,
	/// the board and tile drop their references but the entity and item are not removed from
	/// PuzzleEntitiesManager.
	/// </summary>
	public void ReplaceToHole(PuzzleTile tile, bool removeEntity = true) {
		if (tile.HasEntity() == true) {
			if (removeEntity == true) {
				PuzzleEntitiesManager.instance.RemoveEntity(tile.assignedEntity);
			}
			_board.ReplacePiece( tile.data.coordinate, PuzzleTileType.Hole );
			tile.UpdateTile( _board.GetPieceAsTile( tile.data.coordinate ) );
		}
		if (tile.HasItem() == true) {
			if (removeEntity == true) {
				PuzzleEntitiesManager.instance.RemoveItem(tile.assignedItem);
			}
			_board.ClearItem( tile.data.coordinate );
			tile.AssignItem(null);
		}
	}

	/// <summary>
	/// Board data is moved first, then the item reference; any item reference endTile already held
	/// is overwritten. Unlike AddItem and RemoveItem, no OnItemAdded or OnItemRemoved call is made.
	/// </summary>
	public void MoveItem(PuzzleTile startTile, PuzzleTile endTile) {
		PuzzleCoordinate startCoord = startTile.data.coordinate;
		PuzzleCoordinate endCoord = endTile.data.coordinate;
		PuzzleEntity entity = startTile.assignedItem;

		_board.MoveItem(startCoord, endCoord);

		startTile.AssignItem(null);
		endTile.AssignItem(entity);
	}

	/// <summary>
	/// Only the tile changes here; _board is not updated.
	/// </summary>
	public void AddItem(PuzzleTile tile, PuzzleEntity entity) {
		tile.AssignItem(entity);
		tile.OnItemAdded();
	}

	public void RemoveItem(PuzzleTile tile) {
		tile.AssignItem(null);
		tile.OnItemRemoved();
	}

	/// <summary>
	/// Every tile except the exit gets a value for AnimateExitFall based on its distance from the
	/// exit tile.
	/// </summary>
	public void AnimateTilesExit() {
		PuzzleManager.instance.gameCamera.Shake(true);

		List<PuzzleTile> allTiles = GetAllTiles();
		List<PuzzleTile> tiles = new List<PuzzleTile>();
		PuzzleTile exit = null;
		for(var i = 0; i < allTiles.Count; i++) {
			var t = allTiles[i];

			if (t.data.type != PuzzleTileType.Exit) {
				tiles.Add( t );
			} else {
				exit = t;
			}
		}
		
		float min = 2.25f;
		// The upper distance bound scales with the board diagonal in tile counts, times 1.5.
		float max = Mathf.Sqrt(boardWidth * boardWidth + boardHeight * boardHeight) * 1.5f;

		for(var i = 0; i < tiles.Count; i++) {
			var t = tiles[i];
			var mag = (t.transform.position - exit.transform.position).magnitude;
			// Tiles within min of the exit give inverse 1 and pass 0; tiles at or beyond max give
			// inverse 0 and pass 0.5, with a linear blend in between.
			var inverse = 1 - Mathf.InverseLerp(min, max, mag);

			t.AnimateExitFall(Mathf.Lerp(0.5f, 0f, inverse));
		}
	}

	/// <summary>
	/// Reloads the current level's board and restores each tile from it, reusing the existing tiles
	/// and the width and height saved at generation, so the board is expected to keep those
	/// dimensions. Non-trigger tiles are reset in one pass, triggers in a second pass, items in a
	/// third, and then the player is revived from the level snapshot.
	/// </summary>
	public void Reset() {
		_levelData = LevelManager.currentLevelData;
		_board = _levelData.board;

		// get normal pieces
		PuzzleTile tile = null;
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tile = GetTile(x, y);

				if (PuzzleHelper.IsTrigger(tile) == false) {
					PuzzlePieceData pieceData = _board.GetPiece(x, y);
					PuzzleTileData tileData = new PuzzleTileData(pieceData);
					PuzzleEntityData entityData = new PuzzleEntityData(pieceData);

					tile.ResetTile();
					tile.ResetPiece( tileData, entityData );
				}
			}
		}

		// get triggers
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tile = GetTile(x, y);

				if (PuzzleHelper.IsTrigger(tile) == true) {
					PuzzlePieceData pieceData = _board.GetPiece(x, y);
					PuzzleTileData tileData = new PuzzleTileData(pieceData);
					PuzzleEntityData entityData = new PuzzleEntityData(pieceData);

					tile.ResetTile();
					tile.ResetPiece( tileData, entityData );
				}
			}
		}

		// get items
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tile = GetTile(x, y);
				PuzzlePieceData itemData = _board.GetItem(x, y);

				if (itemData != null) {
					PuzzleEntityData entityData = new PuzzleEntityData(itemData);
					tile.ResetItem( entityData );
				}
			}
		}

		PuzzleEntitiesManager.instance.player.Revive(_board.playerCoordinate, LevelManager.levelSnapshot);
	}

	/// <summary>
	/// Puts each machine in its solved state: dart traps and gates are deactivated, exits and
	/// elevators activated, and spike traps not already Fixed are resolved. The "as" casts are
	/// dereferenced directly, so each tile's entity must match its tile type.
	/// </summary>
	public void Resolve() {
		// normal pieces
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				PuzzleTile tile = GetTile(x, y);

				switch(tile.data.type) {
				case PuzzleTileType.DartTrap:
					DartTrap dartTrap = tile.assignedEntity as DartTrap;
					if (dartTrap.data.isActive == true) {
						dartTrap.Deactivate(null, false, false, true);
					}
					break;
				case PuzzleTileType.SpikeTrap:
					SpikeTrap spikeTrap = tile.assignedEntity as SpikeTrap;
					if (spikeTrap.data.state != BaseTrap.TrapState.Fixed) {
						spikeTrap.Resolve();
					}
					break;
				case PuzzleTileType.Exit:
					Exit exit = tile.assignedEntity as Exit;
					if (exit.data.isActive == false) {
						exit.Activate(null, false, false, true);
					}
					break;
				case PuzzleTileType.Elevator:
					Elevator elevator = tile.assignedEntity as Elevator;
					if (elevator.data.isActive == false) {
						elevator.Activate(null, false, false, true);
					}
					break;
				case PuzzleTileType.Gate:
					Gate gate = tile.assignedEntity as Gate;
					if (gate.data.isActive == true) {
						gate.Deactivate(null, false, false, true);
					}
					break;
				case PuzzleTileType.SpotlightDock:
					// do nothing
					break;
				// Toggles and switches sink 10 units over 0.25 seconds; when the tile tween
				// completes, the closure calls ClearTile on that captured tile to remove its
				// entity and item.
				case PuzzleTileType.Toggle:
				case PuzzleTileType.Switch:
					PuzzleTile _tile = tile;
					_tile.assignedEntity.transform.DOLocalMoveY(-10f, 0.25f, false).SetEase(Ease.OutQuad);
					_tile.transform.DOLocalMoveY(-10f, 0.25f, false).SetEase(Ease.OutQuad).OnComplete(() => { ClearTile(_tile); } );
					break;
				}
			}
		}
	}

	/// <summary>
	/// After the lookup is cleared, GetTile returns null everywhere, so InitializeLevel has to run
	/// again before any query.
	/// </summary>
	public void UnloadAssets() {
		PuzzleTile tile = null;
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tile = GetTile(x, y);
				tile.Unload();
				tile = null;
			}
		}
		_tiles.Clear();
	}

	/// <summary>
	/// Fetches the sibling input, event and animation components from this GameObject.
	/// </summary>
	protected override void SetProperties() {
		_input = GetComponent<PuzzleTilesInput>();
		_events = GetComponent<PuzzleTilesEvent>();
		_animations = GetComponent<PuzzleTilesAnimation>();
	}

	/// <summary>
	/// Rebuilds both dictionaries from scratch and spawns one pooled tile per board cell, together
	/// with its entity, item, token and spotlight.
	/// </summary>
	private void GenerateTiles() {
		_boardCoordinates = new Dictionary<PuzzleCoordinate, Vector3>();
		_tiles = new Dictionary<PuzzleCoordinate, PuzzleTile>();
		_levelData = LevelManager.currentLevelData;
		_board = _levelData.board;

		_boardWidth = _board.boardWidth;
		_boardHeight = _board.boardHeight;

		var containsSpotlight = false;

		// Same value as GetTilePadding. Example: width 3 gives padding.x = TILE_GAP, so x=0 sits
		// at -TILE_GAP and x=2 at +TILE_GAP.
		Vector3 padding = new Vector3((_board.boardWidth - 1) * PuzzleGlobals.TILE_GAP / 2, 0, -1 * ((_board.boardHeight - 1) * PuzzleGlobals.TILE_GAP) / 2);
		Vector3 pos;
		PuzzleCoordinate coordinate;
		PuzzleTile tile;
		PuzzlePieceData pieceData;
		PuzzleTileData tileData;
		PuzzleEntityData entityData;
		PuzzleEntity entity;
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				pos = new Vector3(x * PuzzleGlobals.TILE_GAP, 0, -y * PuzzleGlobals.TILE_GAP) - padding;
				coordinate = new PuzzleCoordinate(x, y);

				_boardCoordinates.Add(coordinate, pos);

				pieceData = _board.GetPiece(x, y);
				tileData = new PuzzleTileData (pieceData);
				entityData = new PuzzleEntityData (pieceData);

				tile = PuzzleManager.instance.pool.Spawn("Tile", pos, Quaternion.identity, transform).GetComponent<PuzzleTile>();
				tile.Initialize(tileData);

				entity = PuzzleEntitiesManager.instance.SpawnEntity(entityData, tile);
				if (entity != null) {
					tile.AssignEntity(entity);
				}

				var itemData = _board.GetItem(x, y);
				if (itemData != null) {
					entityData = new PuzzleEntityData(itemData);
					PuzzleEntity item = PuzzleEntitiesManager.instance.SpawnItem(entityData, tile);
					tile.AssignItem(item);
				}

				// A non-zero token spawns a token; outside the level editor the saved state of
				// this level in its chapter is passed along.
				if (pieceData.token != 0) {
					if (ApplicationGlobals.isLevelEditor == false) {
						LevelState state = User.Instance.GetChapterState(LevelManager.currentLevel.chapter).GetLevelState(LevelManager.currentLevel.index);
						PuzzleEntitiesManager.instance.SpawnToken(coordinate, pieceData.token, state);
					} else {
						PuzzleEntitiesManager.instance.SpawnToken(coordinate, pieceData.token, null);
					}
				}

				// The flag is set even when spawning is skipped during a hint resolve, so decals
				// are still deactivated below.
				if (pieceData.spotlight != 0) {
					containsSpotlight = true;

					if (HintManager.isResolve == false) {
						PuzzleEntitiesManager.instance.SpawnSpotlight(pieceData, coordinate);
					}
				}

				tile.AnimateIn();

				_tiles.Add(coordinate, tile);
			}
		}

		// assign linked machines
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				pieceData = _board.GetPiece(x, y);
				entity = PuzzleEntitiesManager.instance.GetEntity(pieceData.id);

				if (entity != null && (entity as BaseTrigger) != null) {
					foreach(PuzzlePieceData data in pieceData.initialLinkedTiles) {
						BaseMachine m = GetTile(data.coordinate).assignedEntity as BaseMachine;
						if (m == null) {
							m = GetSpotlight(data.coordinate);
						}
						if (m != null) {
							entity.data.LinkMachine(m);
							m.data.LinkTrigger(entity as BaseTrigger);
						} else {
							Debug.Log ("linked machine still null");
						}
					}
				}
			}
		}

		if (containsSpotlight == true) {
			foreach(KeyValuePair<PuzzleCoordinate, PuzzleTile> _tile in _tiles) {
				_tile.Value.DeactivateDecals();
			}
		}

		PuzzleEntitiesManager.instance.SpawnPlayer( _board.playerCoordinate );

		// The spotlight board is built only when spotlights were actually spawned, which can be
		// none when spawning was skipped for a hint resolve.
		if (PuzzleEntitiesManager.instance.spotlights.Count > 0) {
			Singleton<SpotlightManager>.instance.CreateBoardWithExtraSpace(padding, _boardWidth, _boardHeight);
		}

		SpotlightManager.instance.GetAllShadowReceivers();
	}

	/// <summary>
	/// Every tile gets BoardReady before any tile gets AfterBoardReady, so the second pass can rely
	/// on the whole board having finished the first.
	/// </summary>
	private void BoardReady() {
		PuzzleTile tile;
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tile = GetTile(x, y);
				tile.BoardReady();
			}
		}
		for(var x = 0; x < _boardWidth; x++) {
			for(var y = 0; y < _boardHeight; y++) {
				tile = GetTile(x, y);
				tile.AfterBoardReady();
			}
		}

		PuzzleEntitiesManager.instance.RestoreSymbols();
	}



	/// <summary>
	/// Linear search of the spawned spotlights by coordinate, returning the first match or null.
	/// </summary>
	private Spotlight GetSpotlight(PuzzleCoordinate coordinate) {
		foreach( Spotlight sp in PuzzleEntitiesManager.instance.spotlights ) {
			if (sp.coordinate == coordinate) {
				return sp;
			}
		}
		return null;
	}
}
