/*
 * Switches shadow receivers on the puzzle board on and off according to where registered
 * spotlights cast shadows. GetAllShadowReceivers groups receivers by board coordinate and disables
 * them. SetReceiversDirty makes the next LateUpdate enable each group hit by any spotlight's
 * shadow coordinates. Groups lit on earlier passes stay in dirtyList so they can be switched off
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using Malee;
using Malee.Hive;
using Malee.Hive.Collections;
using System;

public class SpotlightManager : Singleton<SpotlightManager> {

	public Vector2[] lightPositions;

	private int lightIndex;
	
	private Dictionary<Vector2, ShadowReceiverGroup> shadowGroups = new Dictionary<Vector2, ShadowReceiverGroup>();
	private Dictionary<PuzzleCoordinate, Vector3> _boardCoordinates = new Dictionary<PuzzleCoordinate, Vector3>();
	private List<ShadowReceiverGroup> dirtyList = new List<ShadowReceiverGroup>();

	private Collection<Spotlight> spotlights = new Collection<Spotlight>();
	
	private bool receiversDirty;
	
	public void ResetLightIndex() {
		lightIndex = 0;
	}
	
	public Vector2 GetNextLightPosition() {
		
		// Post-increment hands out configured positions in order. For example, with three
		// positions the fourth call onward returns x of -0.1 or 1.1 and a random y between 0.6 and
		// 1.1.
		int i = lightIndex++;
		
		if (i < lightPositions.Length) {
			return lightPositions[i];
		}
		
		return new Vector2() { x = UnityEngine.Random.value < 0.5f ? -0.1f : 1.1f, y = UnityEngine.Random.Range(0.6f, 1.1f) };
	}
	
	public void GetAllShadowReceivers() {
	
		ShadowReceiver[] receivers = PuzzleManager.instance.gameObject.GetComponentsInChildren<ShadowReceiver>(true);
	
		for (int i = 0; i < receivers.Length; i++) {
			
			ShadowReceiver receiver = receivers[i];

			PuzzleTile tile = receiver.gameObject.GetComponentInParent<PuzzleTile>();
			// float.MinValue on both axes marks a receiver that belongs to no group.
			Vector2 coord = new Vector2(float.MinValue, float.MinValue);
			Vector2 invalid = coord;
			
			if (tile) {
				coord = new Vector2(tile.data.coordinate.x, tile.data.coordinate.y);	
			} else {
				PuzzleEntity entity = receiver.gameObject.GetComponentInParent<PuzzleEntity>();
				
				if (entity) {
					// Receivers on these entity types are left ungrouped. Any other entity uses
					// its assigned tile's coordinate.
					switch (entity.data.type) {
						case PuzzleTileType.Explosive:
						case PuzzleTileType.MovableBlocker:
						case PuzzleTileType.Gong:
						case PuzzleTileType.Stone: {
							coord = invalid;
						} break;
						default: {
							coord = new Vector2(entity.assignedTile.data.coordinate.x, entity.assignedTile.data.coordinate.y);
						} break;
					}
				}
			}

			
			if (coord != invalid) {
				
				// Grouped receivers start disabled and are only re-enabled through their group's
				// Apply.
				receiver.enabled = false;

				if (shadowGroups.ContainsKey(coord)) {
					shadowGroups[coord].Add(receiver);
				} else {
					ShadowReceiverGroup group = new ShadowReceiverGroup((PuzzleCoordinate)coord);
					group.enabled = false;
					group.Add(receiver);
					
					shadowGroups.Add(coord, group);
				}
			}
		}
	
		receiversDirty = false;
	}
	
	public void RegisterSpotlight(Spotlight spotlight) {
		spotlights.Add(spotlight);
	}
	
	public void UnregisterSpotlight(Spotlight spotlight) {
		spotlights.Remove(spotlight);
	}
	
	public void SetReceiversDirty() {
		receiversDirty = true;
	}
	
	public void CreateBoardWithExtraSpace(Vector3 padding, int boardWidth, int boardHeight) {
	
		// Covers three times the board size on each axis. For example, a width of 4 gives x from
		// -4 to 7, which is 12 columns. Dictionary.Add throws on a repeated coordinate, so a
		// second call with overlapping ranges fails.
		for (int x = -boardWidth; x < boardWidth + boardWidth; x++) {
			for (int y = -boardHeight; y < boardHeight + boardHeight; y++) {
		
				Vector3 pos = new Vector3(x * PuzzleGlobals.TILE_GAP, 0, -y * PuzzleGlobals.TILE_GAP) - padding;
				PuzzleCoordinate coord = new PuzzleCoordinate(x, y);
				
				_boardCoordinates.Add(coord, pos);
			}
		}	
	}
	
	/// <summary>
	/// Throws for coordinates outside the range CreateBoardWithExtraSpace added.
	/// </summary>
	public Vector3 GetPositionFromCoordinate(PuzzleCoordinate coordinate) {
		return _boardCoordinates[coordinate];
	}
	
	public void ExitLevel() {
	
		for (int i = 0, count = spotlights.Length; i < count; i++) {
			spotlights[i].OnExit();
		}
	}
	
	private void LateUpdate() {
	
		if (!receiversDirty) {
			return;
		}
		
		// Every group lit last pass is first marked off. The loop below re-marks those still under
		// a shadow, so only uncovered groups end up disabled.
		for (int i = 0, count = dirtyList.Count; i < count; i++) {
			dirtyList[i].enabled = false;
		}
		
		ShadowReceiverGroup group;
		
		for (int i = 0, count = spotlights.Length; i < count; i++) {
			
			Spotlight spotlight = spotlights[i];
			Spotlight.ShadowCoord[] coords = spotlight.GetShadowCoords();
			
			for (int j = 0, jCount = coords.Length; j < jCount; j++) {

				// Converted to Vector2 to match the key type of shadowGroups.
				Vector2 coord = (Vector2)coords[j].newCoord;
				
				if (shadowGroups.TryGetValue(coord, out group)) {
					
					bool wasEnabled = group.enabled;
					group.enabled = true;

					if (!wasEnabled && !dirtyList.Contains(group)) {
						dirtyList.Add(group);
					}
				}
			}
		}
		
		
		// Iterates backwards so RemoveAt does not skip entries. Apply runs before removal, which
		// lets a group that is now off push false to its receivers once.
		for (int i = dirtyList.Count; --i > -1; ) {

			group = dirtyList[i];
			group.Apply();
			
			if (!group.enabled) {
				dirtyList.RemoveAt(i);
			}
		}
		
		receiversDirty = false;
	}
	
	
	

	/// <summary>
	/// Holds the receivers at one coordinate. enabled is the wanted state, and Apply copies it to
	/// every receiver.
	/// </summary>
	private class ShadowReceiverGroup {
		
		public bool enabled;
		
		public readonly PuzzleCoordinate coord;
		public readonly Collection<ShadowReceiver> list;
		
		public ShadowReceiverGroup(PuzzleCoordinate coord) {
			this.coord = coord;
			list = new Collection<ShadowReceiver>();
		}
		
		public void Add(ShadowReceiver receiver) {
			list.Add(receiver);
		}
		
		public void Apply() {
			
			for (int i = 0, count = list.Length; i < count; i++) {
				list[i].enabled = enabled;
			}
		}
	}
}
