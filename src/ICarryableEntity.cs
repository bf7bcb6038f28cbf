using UnityEngine;

// A board item the hero can pick up, hold and drop.
public interface ICarryableEntity
{
	GameObject gameObject { get; }
	Transform transform { get; }
	PuzzleEntityData data { get; }
	PuzzleTileType carryableType { get; }
	Transform carryableObject { get; }

	void MoveTo(Vector3 position);
}
