/*
 * Scrolls the texture on the child "Clouds" renderer diagonally by 0.0005 UV per frame on both
 * axes, so drift speed depends on frame rate.
 */
using UnityEngine;

public class PuzzleFog : GameBehaviour
{
	#region Main Methods
	void Start() 
	{
		SetProperties();
	}
	
	void Update() 
	{
		RandomizeClouds();
	}
	#endregion
 
	#region Private Instance Data
	private float					_offsetSpeedX;
	private float 					_offsetSpeedY;
	private Vector2 				_offset;
	private Renderer				_clouds;
	#endregion
	
	#region Private Instance Methods
	private void SetProperties()
	{
		_offsetSpeedX 		= 0.0005f;
		_offsetSpeedY 		= 0.0005f;
		_offset				= Vector2.zero;
		_clouds				= transform.FindChild("Clouds").GetComponent<Renderer>(); 
	}
	
	private void RandomizeClouds()
	{
		_offset.x += _offsetSpeedX;
		_offset.y += _offsetSpeedY;
		// Assigning through .material gives this renderer its own material instance.
		_clouds.material.mainTextureOffset = _offset;
	}
	#endregion
}
