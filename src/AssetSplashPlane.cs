/*
 * Holds inspector-set regions, each a 2D area from min to max with a height; Get lifts a 2D point
 * to that height, optionally into another transform's space.
 */
using DG.Tweening;
using UnityEngine;
using Malee.Hive.Linq;


public class AssetSplashPlane : MonoBehaviour
{
	public AssetSplashPlane.Region[] regions;

	[System.Serializable]
	public struct Region
	{
		public Vector2 min;
		public Vector2 max;
		public float height;
		
		public Vector3 Get(Vector2 position)
		{
			return new Vector3(position.x, height, position.y);
		}

		public Vector3 Get(Vector2 position, Transform space)
		{
			return space.TransformPoint(new Vector3(position.x, height, position.y));
		}
	}
}
