/*
 * Drives the visual side of the puzzle grid: staggered tile highlights, grab-move highlights, a
 * looping tutorial highlight, and a 3D path line with a dot at each end. Each highlight call
 * records its tiles in a shared list, which the unhighlight coroutine later walks to reset them.
 * Starting a new highlight stops any pending delayed unhighlight so it cannot clear tiles that
 * were just lit. Start must run first, because it creates that list and spawns the two dots that
 * the path-line methods move and toggle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Vectrosity;

[AddComponentMenu("Puzzle/Tiles/Tiles Animation")]
public class PuzzleTilesAnimation : GameBehaviour
{
	#region Constants
	private const float HIGHLIGHT_DURATION = 0.45f;
	#endregion

	#region Editor Properties
	/// <summary>
	/// CreatePathLine picks one material and texture pair by world; any world other than the
	/// Madagascar, Scotland and Island variants falls through to the Cave pair.
	/// </summary>
	public Material pathLineMadagascarMaterial;			public Texture pathLineMadagascarTexture;
	public Material pathLineScotlandMaterial;			public Texture pathLineScotlandTexture;
	public Material pathLineIslandMaterial;				public Texture pathLineIslandTexture;			
	public Material pathLineCaveMaterial;				public Texture pathLineCaveTexture;
	#endregion

	#region Properties
	private PuzzleTilesManager _logic;
	private PuzzleEntitiesManager _entities;

	/// <summary>
	/// Tiles lit by HighlightTiles or HighlightGrabbingTiles, in the order they were lit;
	/// UnhighlightTilesInternal either empties it or removes only the tiles it was given.
	/// </summary>
	private List<PuzzleTile> _highlightedTiles;
	/// <summary>
	/// Handle to a pending unhighlight coroutine, kept so the highlight methods can cancel a
	/// delayed unhighlight before lighting new tiles.
	/// </summary>
	private Coroutine _unhighlightTilesRoutine;
	private Coroutine _tutorialTilesRoutine;
	
	private VectorLine _pathLine;
	private Transform _startDot;
	private Transform _endDot;
	#endregion

	#region Methods
	private void Start()
	{
		SetProperties();
	}
	#endregion

	#region Logic
	/// <summary>
	/// With unhighlightTiles true the old tiles are cleared before the new ones are added. Because
	/// the delay is zero, that coroutine runs to its end inside StartCoroutine.
	/// </summary>
	public void HighlightTiles(PuzzleTile startTile, List<PuzzleTile> validTiles, PuzzleTile.HighlightType type, PuzzleTile.HighlightAnimation animation, bool unhighlightTiles = true)
	{
		if(_unhighlightTilesRoutine != null)
		{
			StopCoroutine(_unhighlightTilesRoutine); 
			_unhighlightTilesRoutine = null;
		}

		if(_highlightedTiles.Count > 0 && unhighlightTiles)
		{
			UnhighlightTiles();
		}

		// Distinct keeps the first occurrence of each tile in the caller's order, so the indices
		// used for delays and for choosing the final tile skip repeats.
		List<PuzzleTile> validTilesDistinct = new List<PuzzleTile>(validTiles);
		validTilesDistinct = validTilesDistinct.Distinct().ToList();

		int tilesCount = validTilesDistinct.Count;
		PuzzleTile tile;
		float distance;
		float delay = 0;
		for(int i = 0; i < tilesCount; i++)
		{
			tile = validTilesDistinct[i];

			if(animation == PuzzleTile.HighlightAnimation.Distance)
			{
				// Example: a coordinate offset of (3,4) has magnitude 5, giving a delay of 5/15 ≈
				// 0.33 s, so tiles light in rings spreading out from startTile.
				distance = PuzzleHelper.GetCoordinateDistance(startTile, tile).magnitude;
				delay = distance / 15;
			}
			else if(animation == PuzzleTile.HighlightAnimation.Default)
			{
				// Index-based stagger: the fourth tile (i = 3) waits 0.2 s. With the Tutorial
				// animation the third tile (i = 2) waits 0.4 s. With None the delay stays 0 for
				// every tile.
				delay = i / 15.0f;
			}
			else if(animation == PuzzleTile.HighlightAnimation.Tutorial)
			{
				delay = i / 5.0f;
			}

			if(type == PuzzleTile.HighlightType.Path)
			{
				// The last tile of a path is shown as PathFinal, and a single-tile path is
				// PathFinal too.
				if(tilesCount > 1)
				{
					if(i == tilesCount - 1)
					{
						tile.Highlight(PuzzleTile.HighlightType.PathFinal, delay);
					}
					else
					{
						tile.Highlight(PuzzleTile.HighlightType.Path, delay);
					}
				}
				else
				{
					tile.Highlight(PuzzleTile.HighlightType.PathFinal, delay);
				}
			}
			else if(type == PuzzleTile.HighlightType.GrabPlayer)
			{
				// Only when there is more than one tile is the last one drawn as the blocker; a
				// lone tile stays GrabPlayer.
				if(tilesCount > 1 && i == tilesCount - 1)
				{
					tile.Highlight(PuzzleTile.HighlightType.GrabBlocker, delay);
				}
				else
				{
					tile.Highlight(PuzzleTile.HighlightType.GrabPlayer, delay);
				}
			}
			else if(type == PuzzleTile.HighlightType.Tutorial)
			{
				tile.Highlight(PuzzleTile.HighlightType.Tutorial, delay);
			}
			else
			{
				tile.Highlight(type, delay);
			}

			_highlightedTiles.Add(tile);
		}
	}
	
	/// <summary>
	/// Adds the blocker, one step past the last given tile in direction, into the caller's own
	/// list. Pulling puts it before the last tile, so the order ends blocker then player. Pushing
	/// appends it, so the order ends player then blocker. Example: pushing [A,B] gives A middle, B
	/// player, X blocker; pulling [A,B] gives A middle, X blocker, B player.
	/// </summary>
	public void HighlightGrabbingTiles(List<PuzzleTile> validTiles, PuzzleTilesEvent.GrabbingMovement movement, PuzzleCoordinate direction)
	{
		if(_unhighlightTilesRoutine != null)
		{
			StopCoroutine(_unhighlightTilesRoutine); 
			_unhighlightTilesRoutine = null;
		}

		// Clears at once only the tiles in the player's current row when grabbing horizontally, or
		// its column otherwise, leaving other highlights in place.
		if(_highlightedTiles.Count > 0)
		{
			if(PuzzleEntitiesManager.instance.player.isGrabbingHorizontal)
			{
				UnhighlightTiles(0, PuzzleTilesManager.instance.GetHorizontalTiles(PuzzleEntitiesManager.instance.player.coordinate.y));
			}
			else
			{
				UnhighlightTiles(0, PuzzleTilesManager.instance.GetVerticalTiles(PuzzleEntitiesManager.instance.player.coordinate.x));
			}
		}

		PuzzleCoordinate blockerCoordinate = validTiles[validTiles.Count - 1].data.coordinate.Add(direction);
		PuzzleTile blocker = PuzzleTilesManager.instance.GetTile(blockerCoordinate);
		if(movement == PuzzleTilesEvent.GrabbingMovement.Pulling || movement == PuzzleTilesEvent.GrabbingMovement.PullingBack)
		{
			validTiles.Insert(validTiles.Count - 1, blocker);
		}
		else
		{
			validTiles.Add(blocker);
		}

		List<PuzzleTile> validTilesDistinct = new List<PuzzleTile>(validTiles);
		validTilesDistinct = validTilesDistinct.Distinct().ToList();
		int tilesCount = validTilesDistinct.Count;
		PuzzleTile tile;
		for(int i = 0; i < tilesCount; i++)
		{
			tile = validTilesDistinct[i];

			if(i == tilesCount - 1)
			{
				if(movement == PuzzleTilesEvent.GrabbingMovement.Pulling || movement == PuzzleTilesEvent.GrabbingMovement.PullingBack)
				{
					tile.Highlight(PuzzleTile.HighlightType.GrabPlayer, 0);
				}
				else
				{
					tile.Highlight(PuzzleTile.HighlightType.GrabBlocker, 0);
				}
			}
			else if(i == tilesCount - 2)
			{
				if(movement == PuzzleTilesEvent.GrabbingMovement.Pulling || movement == PuzzleTilesEvent.GrabbingMovement.PullingBack)
				{
					tile.Highlight(PuzzleTile.HighlightType.GrabBlocker, 0);
				}
				else
				{
					tile.Highlight(PuzzleTile.HighlightType.GrabPlayer, 0);
				}
			}
			else
			{
				tile.Highlight(PuzzleTile.HighlightType.GrabMiddle, 0);
			}

			_highlightedTiles.Add(tile);
		}
	}
	
	/// <summary>
	/// A null tiles list unhighlights everything; a list limits the reset to those tiles.
	/// </summary>
	public void UnhighlightTiles(float delay = 0, List<PuzzleTile> tiles = null)
	{
		_unhighlightTilesRoutine = StartCoroutine(UnhighlightTilesInternal(delay, tiles));
	}
	
	public void AnimateTutorialHighlight(PuzzleTile startTile, List<PuzzleTile> validTiles, float initialDelay = 0, float unhighlightDelay = 2, float gapDelay = 1)
	{
		if(_tutorialTilesRoutine != null)
		{
			StopCoroutine(_tutorialTilesRoutine); 
			_tutorialTilesRoutine = null;
		}

		// Only one tutorial loop runs at a time; calling again restarts it with the new tiles and
		// timings.
		_tutorialTilesRoutine = StartCoroutine(AnimateTutorialHighlightInternal(startTile, validTiles, initialDelay, unhighlightDelay, gapDelay));
	}
	
	public void StopTutorialHighlight()
	{
		if(_tutorialTilesRoutine != null)
		{
			StopCoroutine(_tutorialTilesRoutine); 
			_tutorialTilesRoutine = null;
		}
		
		// Clears all highlights immediately, including those left lit by the stopped loop.
		UnhighlightTiles();
	}

	private IEnumerator AnimateTutorialHighlightInternal(PuzzleTile startTile, List<PuzzleTile> validTiles, float initialDelay = 0, float unhighlightDelay = 2, float gapDelay = 1)
	{
		yield return new WaitForSeconds(initialDelay);
		// Loops until stopped. With the defaults each cycle keeps tiles lit for 2 s and dark for 1
		// s.
		while(true)
		{
			HighlightTiles(startTile, validTiles, PuzzleTile.HighlightType.Tutorial, PuzzleTile.HighlightAnimation.Tutorial);
			yield return new WaitForSeconds(unhighlightDelay);

			UnhighlightTiles();
			yield return new WaitForSeconds(gapDelay);
		}
	}
	
	public void HighlightGrabbing()
	{
		// Runs only in the level editor or in non-tutorial chapters.
		if(ApplicationGlobals.isLevelEditor || !LevelManager.currentLevel.chapter.IsTutorial)
		{
			PuzzleCoordinate playerCoordinate = PuzzleEntitiesManager.instance.player.coordinate;
			PuzzleCoordinate blockerCoordinate = (PuzzleEntitiesManager.instance.player.movableEntity as PuzzleEntity).assignedTile.data.coordinate;

			List<PuzzleTile> validTiles = PuzzleTilesManager.instance.GetAllTiles();
			if(PuzzleEntitiesManager.instance.player.isGrabbingHorizontal)
			{
				// Keeps every tile outside the player's grab row or column, so that line stays
				// undimmed while the rest of the board dims. The start tile passed below is unused
				// because animation None never reads it.
				validTiles.RemoveAll(item => item.data.coordinate.y == playerCoordinate.y);
			}
			else
			{
				validTiles.RemoveAll(item => item.data.coordinate.x == playerCoordinate.x);
			}

			HighlightTiles(validTiles[0], validTiles, PuzzleTile.HighlightType.Dim, PuzzleTile.HighlightAnimation.None);
		}
	}
	
	/// <summary>
	/// The first call builds the line with the world's material, the Effect layer and a width of
	/// 12. Later calls only replace the points, so styling stays from the first call. At least one
	/// coordinate is required for the dot positions.
	/// </summary>
	public void CreatePathLine(PuzzleCoordinate[] coordinates)
	{
		Vector3[] points = GetPathPoints(coordinates);
		
		if(_pathLine == null)
		{
			World world = ApplicationGlobals.isLevelEditor ? ApplicationGlobals.levelEditorWorld : LevelManager.currentLevel.world;

			VectorLine.SetCamera3D(PuzzleManager.instance.gameCamera.camera);
			_pathLine = VectorLine.SetLine3D(Color.black, points);
			_pathLine.rectTransform.SetParent(transform);
			_pathLine.rectTransform.gameObject.layer = LayerMask.NameToLayer("Effect");
			_pathLine.material = world == World.Madagascar || world == World.MadagascarDark ? pathLineMadagascarMaterial : world == World.Scotland ? pathLineScotlandMaterial : world == World.Island || world == World.IslandDark ? pathLineIslandMaterial : pathLineCaveMaterial;
			_pathLine.texture = world == World.Madagascar || world == World.MadagascarDark ? pathLineMadagascarTexture : world == World.Scotland ? pathLineScotlandTexture : world == World.Island || world == World.IslandDark ? pathLineIslandTexture : pathLineCaveTexture;
			_pathLine.joins = Joins.Fill;
			_pathLine.lineWidth = 12;
		}
		else
		{
			_pathLine.points3 = new List<Vector3>(points);
		}
		
		_pathLine.Draw3D();
		// ClearPathLine hides this object rather than destroying it, so it is reactivated here on
		// reuse.
		_pathLine.rectTransform.gameObject.SetActive(true);
		
		_startDot.position = points[0];
		_endDot.position = points[points.Length - 1];
		_startDot.gameObject.SetActive(true);
		_endDot.gameObject.SetActive(true);
	}
	
	public void ClearPathLine()
	{
		if(_pathLine != null)
		{
			_pathLine.rectTransform.gameObject.SetActive(false);
		}
		
		_startDot.gameObject.SetActive(false);
		_endDot.gameObject.SetActive(false);
	}
	
	private void SetProperties()
	{
		// Cache reference to puzzle instances
		_logic = PuzzleTilesManager.instance;
		_entities = PuzzleEntitiesManager.instance;

		_highlightedTiles = new List<PuzzleTile>();

		World world = ApplicationGlobals.isLevelEditor ? ApplicationGlobals.levelEditorWorld : LevelManager.currentLevel.world;
		// Both dots come from the pool by the world-specific name. The 90° X rotation lays them
		// flat, and they stay hidden until a path is drawn.
		_startDot = PuzzleManager.instance.pool.Spawn("Path Dot " + world, Vector3.zero, Quaternion.Euler(new Vector3(90, 0, 0)), this.transform);
		_startDot.gameObject.SetActive(false);
		_endDot = PuzzleManager.instance.pool.Spawn("Path Dot " + world, Vector3.zero, Quaternion.Euler(new Vector3(90, 0, 0)), this.transform);
		_endDot.gameObject.SetActive(false);
	}

	private IEnumerator UnhighlightTilesInternal(float delay, List<PuzzleTile> tiles = null)
	{
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		int i;
		for(i = 0; i < _highlightedTiles.Count; i++)
		{
			if(tiles != null)
			{
				// When a tile matches, it is removed and i is stepped back, so the element that
				// shifts into slot i is still checked. Example: with [A,B,C] and tiles [A,B], A
				// and B are removed and C stays.
				if(tiles.IndexOf(_highlightedTiles[i]) != -1)
				{
					_highlightedTiles[i].Unhighlight(0);
					_highlightedTiles.RemoveAt(i);
					i--;
				}
			}
			else
			{
				_highlightedTiles[i].Unhighlight(0);
			}
		}

		if(tiles == null)
		{
			_highlightedTiles.Clear();
		}

		// Marks no unhighlight as pending, so the highlight methods find nothing to stop.
		_unhighlightTilesRoutine = null;
	}

	Vector3[] GetPathPoints(PuzzleCoordinate[] coordinates)
	{
		int number = coordinates.Length;
		Vector3[] pathPoints = new Vector3[number];
		Vector3 point;
		for(int i = 0; i < number; i++)
		{
			// Lifts each point 0.25 units above the tile position so the line and dots sit above
			// the tile surface.
			point = PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinates[i]) + Vector3.up* 0.25f;
			pathPoints[i] = point;
		}
		
		return pathPoints;
	}
	#endregion
}
