using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System.Linq;

/// <summary>
/// GENERATE DECAL NOISE MAP
/// UTILITY THAT HELPS GENERATE THE DECAL NOISE MAP FOR THE LEVEL, WHICH DETERMINES HOW MANY DECALS WILL BE ON A TILE
/// </summary>
public class PuzzleLevelDecals
{
	//RANDOMIZATION
	private int seed;
	private System.Random random;

	//NOISE MAP
	private float size;
	private int tilesX;
	private int tilesY;
	private float[] strengths;

	//GENERATE A RANDOM DECAL NOISE MAP BASED ON PERLIN NOISE, USED TO CALCULATE HOW MANY DECALS SHOULD EACH TILE SHOW
	public PuzzleLevelDecals (Level level, PuzzleBoard board, BaseEnvironment environment)
	{
		tilesX = board.boardWidth;
		tilesY = board.boardHeight;

		//GENERATE SEED WITH CHAPTER AND LEVEL INDEX
		if (level)
		{
			// The seed depends only on chapter and level index, so a given level gets the same
			// decal layout every load; chapter 2, level 5 gives seed 205, and a level with no
			// chapter uses its index alone.
			int _seed = level.chapter ? level.chapter.index * 100 : 0;
			seed = _seed + level.index;
		}
		else
		{
			//USE RANDOM SEED FOR NO LEVEL. THIS CASE ISN'T REALLY ACCOUNTED FOR
			seed = UnityEngine.Random.Range(0, 1000);
		}

		//SETUP RANDOM GENERATOR
		random = new System.Random (seed);

		// Keyed by a tile id string, with one list of decal type numbers per tile; this grows with
		// every call to AddDecalType and is never cleared here.
		decals = new Dictionary<string, List<int>>(); //CACHE ALL DECALS CREATED ON EACH TILE! WARNING: MEMORY HEAD HERE
		// Scales the 0..1 position along the board up to a wide noise range; an 8 by 10 board
		// gives 2400.
		size = board.boardWidth * board.boardHeight * 30f;
		strengths = new float[(board.boardWidth * board.boardHeight)];

		//PREPARE NOISE STRENGTHS
		float lowestValue;
		float highestValue;
		if (environment)
		{
			// Bounds are drawn before the tile loop, so they consume the first values of the
			// seeded generator and every later draw depends on this order.
			lowestValue = environment.decalLowerBound.GetValue (RandomValue);
			highestValue = environment.decalUpperBound.GetValue (RandomValue);
		}
		else
		{
			UnityEngine.Debug.LogWarning ("Environment is null, using default decal strengths");

			lowestValue = Mathf.Lerp (0.45f, 0.65f, RandomValue);
			highestValue = 1f;
		}	

		// Rows are walked outer and columns inner, so the sequence of RandomValue draws is fixed
		// per seed; reordering these loops changes every tile's result.
		for(int j = 0; j < tilesY; j++)
		{
			for(int i = 0; i < tilesX; i++)
			{
				int _index = GetIndex(i, j);

				// Jitters each sample to a random point inside its tile, for example tile 3
				// samples somewhere in 3..4.
				float _px = GetPosition(i);
				float _py = GetPosition(j);

				// Get the applicable xCoord and yCoord values for calculating perlin noise 
				float xCoord = seed + Mathf.InverseLerp(0f, tilesX, _px) * size;
				float yCoord = seed + Mathf.InverseLerp(0f, tilesY, _py) * size;

				//CALCULATE PERLIN NOISE
				float perlin = Mathf.PerlinNoise(xCoord, yCoord);
				// Perlin values at or below lowestValue map to 0 and drop the tile to no decals;
				// values between the bounds map linearly to 0..1.
				float _noiseStrength = Mathf.InverseLerp(lowestValue, highestValue, perlin);

				//CLAMP TO CHECK FOR MIN
				strengths[_index] = _noiseStrength > 0.01f ? Mathf.Clamp01(perlin * Mathf.Lerp(0f, 1.25f, RandomValue)) : 0f;
			}
		}
	}

	//RANDOMIZATION
	public float RandomValue
	{
		get { return (float)random.NextDouble(); }
	}
	public int RandomRange(int min, int max)
	{
		return random.Next(min, max);
	}

	//GET NOISE STRENGTH FOR A SPECIFIC TILE
	public float GetStrengthAt(PuzzleCoordinate coordinate)
	{
		return GetStrengthAt(coordinate.x, coordinate.y);
	}
	public float GetStrengthAt(int x, int y)
	{
		int _index = GetIndex(x, y);
		// Out-of-range indices read as zero strength instead of throwing; only the flat index is
		// checked, so an x past the width wraps onto the next row.
		return _index >= 0 && _index < strengths.Length ? strengths[_index] : 0f;
	}

	private int GetIndex(int x, int y)
	{
		// Row-major layout: on a 5 wide board, tile (2, 3) is index 17.
		return (y * tilesX) + x;
	}
	private float GetPosition(int v)
	{
		return Mathf.Lerp(v, v + 1, RandomValue);
	}

	/// <summary>
	/// DECAL TYPES PER TILE. WARNING: MEMORY HOG
	/// </summary>
	Dictionary<string, List<int>> decals;
	public void AddDecalType(string id, int decalType)
	{
		List<int> _decals;
		if (!decals.TryGetValue (id, out _decals))
		{
			decals [id] = _decals = new List<int> ();
		}
		_decals.Add (decalType);
	}
	public bool DecalTypeExists(string id, int decalType)
	{
		List<int> _decals;
		if (decals.TryGetValue (id, out _decals))
		{
			return _decals.Contains (decalType);
		}
		return false;
	}

	/// <summary>
	/// GENERATE A TEXTURE WITH THE NOISE MAP AND SHOW IT OVER THE BOARD
	/// </summary>
	public void ShowNoiseMap(Transform parent)
	{
		Texture2D _noiseTexture = new Texture2D (tilesX, tilesY, TextureFormat.ARGB32, false);
		_noiseTexture.filterMode = FilterMode.Point;
		Color[] _colors = new Color[_noiseTexture.width * _noiseTexture.height];

		for (int y = 0; y < tilesY; y++)
		{
			for (int x = 0; x < tilesX; x++)
			{
				float _noiseStrength = GetStrengthAt (x, y);
				_colors [GetIndex (x, y)] = new Color (_noiseStrength, _noiseStrength, _noiseStrength);
			}
		}

		_noiseTexture.SetPixels (_colors);
		_noiseTexture.Apply ();

		GameObject g = GameObject.CreatePrimitive (PrimitiveType.Quad);
		var mat = g.GetComponent<MeshRenderer> ().material;
		mat.mainTexture = _noiseTexture;
		g.transform.SetParent (parent, false);
		g.transform.localPosition = Vector3.up * 0.25f;
		g.transform.localRotation = Quaternion.Euler (90f, 0f, 0f);
		// The negative Y scale flips the quad so texture rows line up with board rows; 2.25 is the
		// world size of one tile on this quad.
		g.transform.localScale = new Vector3 (tilesX * PuzzleGlobals.TILE_GAP, -tilesY * PuzzleGlobals.TILE_GAP, 1f);
	}
}
